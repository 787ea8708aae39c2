/*
 * Registers a process-wide handler for unhandled exceptions. The handler records the exception's
 * message and stack trace as registry values under an SSP subkey of the agent's key.
 */
using System;
using Microsoft.Win32;

namespace selfserviceportal
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
       public App()
       {
          AppDomain.CurrentDomain.UnhandledException+=unhandledExceptionEventHandler;
       }

       private static void unhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs args)
       {
         // Any exception inside is caught and ignored, so the crash handler itself never throws.
         // One example is a missing agent key that leaves regk null.
         try
         {     
            Exception ex = (Exception)args.ExceptionObject;
            RegistryKey regk = null;
            // On 64-bit systems the agent key is read under Wow6432Node, the 32-bit registry view.
            if (Environment.Is64BitOperatingSystem)
            {
                regk=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\ZenvaTix\DesktopCentral\DCAgent",true);
            }
            else
            {
                regk=Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZenvaTix\DesktopCentral\DCAgent",true);
            } 

            RegistryKey sspregk = regk.CreateSubKey("SSP");
            sspregk.SetValue("SSPCrashMessage",ex.Message);
            sspregk.SetValue("SSPCrashTrace",ex.StackTrace);
         }catch(Exception){}
       }
    }
}
