/*
 * Logs any exception that no other code caught and then stops the WPF application.
 * RegisterExceptionHandler must be called at startup before the handler can fire; each call adds
 * one more subscription.
 */
using System;

namespace agent_troubleshooting_tool
{
    class Global_ExceptionHandler
    {
        public static void RegisterExceptionHandler()
        {
            try
            {
                // The handler is attached to the current AppDomain, so it runs for uncaught
                // exceptions thrown on any thread in it.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ATTUnhandledExceptionEvent);
            }
            catch (Exception ex)
            {
                Logger.USERMSG("RegisterExceptionHandler : Exception occured ->" + ex.Message);
            }
        }

        public static void ATTUnhandledExceptionEvent(Object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object, so it is cast to read Source, Message and
                // StackTrace.
                Exception ex = (Exception)e.ExceptionObject;
                Logger.USERMSG("@@@@@@@@@@   ATTUnhandledExceptionEvent     @@@@@@@@@@@");
                Logger.USERMSG("Exception source  :" + ex.Source);
                Logger.USERMSG("Exception message :" + ex.Message);
                Logger.USERMSG("Exception stack   :" + ex.StackTrace);
                Logger.USERMSG("@@@@@@@@@@   Stopping troubleshooting tool  @@@@@@@@@@@");
                System.Windows.Application.Current.Shutdown();

            }
            catch (Exception ex)
            {
                // Failures inside the handler are only logged and not rethrown.
                Logger.USERMSG("ATTUnhandledExceptionEvent : Exception occured ->" + ex.Message);
            }

        }
    }
}
