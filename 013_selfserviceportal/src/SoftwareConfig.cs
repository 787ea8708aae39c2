/*
 * Declares P/Invoke entry points into selfservicedll.dll, all using the cdecl convention and ANSI
 * string marshalling. They cover installing catalog software, building the catalog list and
 * raising a software request. initialize and Uninitialize only wrap the native calls that load and
 * unload the data dictionary and logging, so callers can pair them around use of the other entry
 * points.
 */
using System;
using System.Runtime.InteropServices;


namespace selfserviceportal
{
     static class SoftwareConfig
    {

         /// <summary>
         /// installMode is optional on the managed side, so callers may omit it; its default of 0
         /// is compiled into each call site, and the native function always receives a value.
         /// </summary>
         [DllImport("selfservicedll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
         public static extern int ProcessSoftwareCatalogInstall(
                UIntPtr hKey,
                Int64 collectionID,
                Int64 PackID,
                string urltoDownload,
                int PackType,
                int sessionID,
                int installMode = 0);



        [DllImport("selfservicedll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateSoftwareCataloglist(int sessionID, int mode, int convertUniqueID);


        [DllImport("selfservicedll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RaiseSoftwareRequest(
            int sessionID, 
            Int64 collectionID, 
            Int64 PackageID,
            string Reason,
            string Action);


        [DllImport("selfservicedll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void LoadDatadictionaryAndLogging();


        [DllImport("selfservicedll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnLoadDatadictionaryAndLogging();


        public static void initialize()
        {

            LoadDatadictionaryAndLogging();
            


        }

        public static void Uninitialize()
        {
            UnLoadDatadictionaryAndLogging();
           


        }

    }
}
