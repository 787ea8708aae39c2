/*
 * Declares cdecl P/Invoke bindings into selfservicedll.dll for installing catalog packages,
 * building the catalog list and raising software requests. It also binds a load/unload pair for
 * the data dictionary and logging. initialize and Uninitialize wrap that pair one to one.
 */
using System.Runtime.InteropServices;
using System;
namespace selfserviceportal
{
    static class SoftwareConfig
    {

        [DllImport("selfservicedll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ProcessSoftwareCatalogInstall(UIntPtr hKey, long collectionID, long PackID, string urltoDownload, int PackType, int sessionID,int installMode=0);

        [DllImport("selfservicedll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateSoftwareCataloglist(int sessionID, int mode, int convertUniqueID);

        [DllImport("selfservicedll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RaiseSoftwareRequest(int sessionID, long collectionID, long PackageID, 
                                                        string Reason, string Action, string userEmail);

        [DllImport("selfservicedll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void LoadDatadictionaryAndLogging();

        [DllImport("selfservicedll.dll", CallingConvention = CallingConvention.Cdecl)]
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
