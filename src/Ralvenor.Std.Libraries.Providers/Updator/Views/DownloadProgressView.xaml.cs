/*
 * Code-behind for the download progress window that forwards its cancel button to the bound view
 * model.
 */
namespace Ralvenor.Std.Libraries.Providers.Updator.Views
{
    using System.Windows;

    /// <summary> Interaction logic for DownloadProgressView.xaml.</summary>
    /// <remarks> Extremely simple view...</remarks>
    public partial class DownloadProgressView : Window
    {
        /// <summary> Initializes a new instance of the DownloadProgressView class. </summary>
        public DownloadProgressView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The sender's DataContext must be a DownloadProgressViewModel, which holds when the
        /// window is shown for that model.
        /// </summary>
        private void CancelExecute(object sender, RoutedEventArgs e)
        {
            ((ViewModels.DownloadProgressViewModel)((FrameworkElement)sender).DataContext).CancelExecute();
        }
    }
}
