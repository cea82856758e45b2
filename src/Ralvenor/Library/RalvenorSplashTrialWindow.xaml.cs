/*
 * The code-behind for a trial splash window that binds to itself. It exposes a trial text, which
 * defaults to "30 days", and a license string, which defaults to empty. Its OK button closes the
 * window, and its hyperlink opens the vendor's web page.
 */
using System.Windows;
using System.Diagnostics;

namespace Ralvenor.Library
{
    /// <summary>
    /// Interaction logic for RalvenorSplashTrialWindow.xaml
    /// </summary>
    public partial class RalvenorSplashTrialWindow : Window
    {
        public string TrialLicense { get { return trialLicense; } set { trialLicense = value; } }
        public string TrialText { get { return this.trialText; } set { this.trialText = value; } }
        string trialText = "30 days";
        string trialLicense = "";

        public RalvenorSplashTrialWindow()
        {
            InitializeComponent();
            // XAML bindings read these plain properties, which raise no change notification.
            // Values set after the bindings have been evaluated are therefore not shown.
            this.DataContext = this;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void hyperlinkRalvenor_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the shell to open the address in the default browser.
            Process.Start("http://www.vendor.example");
        }
    }
}
