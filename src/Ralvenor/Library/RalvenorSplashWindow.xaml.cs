/*
 * Shows a splash window whose labels, progress bar and image startup code updates, with each
 * update followed by a dispatcher pass so the change appears at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralvenor.Library
{
    public partial class RalvenorSplashWindow : Window
    {
        private delegate void RefreshDelegate();

        public RalvenorSplashWindow()
        {
            InitializeComponent();
        }

        public void SetInfo(string registeredFor, string functionality, int progress)
        {
            this.labelRegisteredFor.Content = registeredFor;
            refresh(this.labelRegisteredFor);
            this.labelFunctionality.Content = functionality;
            refresh(this.labelFunctionality);
            this.progressBar1.Value = progress;
            refresh(this.progressBar1);
        }

        public void LoadImage(ImageSource source)
        {
            this.imageSplash.Source = source;
            refresh(this.imageSplash);
        }

        /// <summary>
        /// Queues an empty delegate at Loaded priority and waits for it; by the time it runs,
        /// queued work of higher priority, including rendering, has been processed, so the changed
        /// control is drawn even while the caller keeps the thread busy.
        /// </summary>
        static private void refresh(DependencyObject obj)
        {
            obj.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded,
                                       new RefreshDelegate(delegate ()
                                       {})).Wait();
        }
    }
}
