using System.Windows;

namespace DCProxyFinder {
    /// <summary>
    /// Tells the user what happens next; the connectivity test starts when it is closed.
    /// </summary>
    public partial class AlertWindow : Window {
        public AlertWindow(string message) {
            InitializeComponent();
            txt_Message.Text = message;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
