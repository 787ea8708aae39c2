/*
 * Application class. At startup, the first command-line argument, if there is one, is stored in
 * Global_Data.gv_ServerAddressArgs, which CheckConnectivity uses as the server host; any further
 * arguments are ignored.
 */
using System.Windows;
using DCProxyFinder.Model;

namespace DCProxyFinder {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        #region On Startup
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length >= 1)
            {
                Global_Data.gv_ServerAddressArgs = e.Args[0];
            }
        }
        #endregion

        #region Constructor
        public App() {

        }
        #endregion
    }
}
