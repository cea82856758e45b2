/*
 * Code-behind for the version check window; its two button handlers forward to the bound
 * VersionCheckViewModel, which closes the dialog with a result.
 */
namespace Ralvenor.Std.Libraries.Providers.Updator.Views
{
    using System.Windows;

    /// <summary> Interaction logic for VersionCheckView.xaml.</summary>
    /// <remarks> Extremely simple view...</remarks>
    public partial class VersionCheckView : Window
    {
        /// <summary> Initializes a new instance of the VersionCheckView class. </summary>
        public VersionCheckView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Casts the sender's DataContext, so the window must be bound to a VersionCheckViewModel.
        /// </summary>
        private void UpdateExecute(object sender, RoutedEventArgs e)
        {
            ((ViewModels.VersionCheckViewModel)((FrameworkElement)sender).DataContext).UpdateExecute();
        }

        /// <summary>
        /// Forwards to CancelExecute, which closes the dialog with false.
        /// </summary>
        private void CancelExecute(object sender, RoutedEventArgs e)
        {
            ((ViewModels.VersionCheckViewModel)((FrameworkElement)sender).DataContext).CancelExecute();
        }
    }
}
