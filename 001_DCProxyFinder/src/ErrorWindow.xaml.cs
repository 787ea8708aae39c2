using System.Windows;

namespace DCProxyFinder {
    /// <summary>
    /// Shows an error; the caller goes on when it is closed.
    /// </summary>
    public partial class ErrorWindow : Window {
        public ErrorWindow(string message, int n) {
            InitializeComponent();
            txt_Message.Text = message;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
