namespace Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight.Controller
{
    using System.Windows;
    using System.Windows.Controls;
    using Caliburn.Micro;
    using Ralvenor.Std.Libraries.Providers.Updator.ViewModels;

    /// <summary> The controls of an update run; the caller shows each in a dialog window, which the control closes with its result. </summary>
    public class UpdateUserInterface
    {
        private UpdateData data;

        /// <summary> Initializes a new instance of the UpdateUserInterface class. </summary>
        /// <param name="data"> The state of the update run.</param>
        public UpdateUserInterface(UpdateData data)
        {
            this.data = data;
        }

        /// <summary> Gets the control comparing the versions: true to update, false to cancel. </summary>
        /// <returns> The version check control.</returns>
        public UserControl GetVersionCheckUserControl()
        {
            VersionCheckViewModel versionCheck = this.data.Updator.GetVersionCheck(this.data.CurrentVersion);
            UserControl control = ControlWindowManager.Show(versionCheck, new UserControl());

            // the view model's TryClose closes the window of the control
            ((IViewAware)versionCheck).AttachView(control, null);
            return control;
        }

        /// <summary> Gets the control that downloads the update once shown: true when done, false when cancelled. </summary>
        /// <param name="downloader"> The downloader.</param>
        /// <returns> The download progress control.</returns>
        public UserControl GetDownloadProgressUserControl(UpdateDownloader downloader)
        {
            UserControl control = new UserControl();
            this.data.Views.Control = control;
            control.Loaded += async (sender, e) =>
            {
                Window window = Window.GetWindow(control);
                bool done = await downloader.Download();
                if (window.IsVisible)
                {
                    window.DialogResult = done;
                }
            };
            return control;
        }
    }

    /// <summary> Shows the updator's view models in a control instead of a window of their own. </summary>
    internal class ControlWindowManager : WindowManager
    {
        /// <summary> Gets or sets the control the next window shows in. </summary>
        public UserControl Control { get; set; }

        /// <summary> Shows a view model in the control. </summary>
        /// <param name="rootModel"> The view model.</param>
        public override void ShowWindow(object rootModel)
        {
            Show(rootModel, this.Control);
        }

        /// <summary> Moves the content of a view model's view (a window) into a control bound to the model. </summary>
        /// <param name="rootModel"> The view model.</param>
        /// <param name="control"> The control.</param>
        /// <returns> The control.</returns>
        internal static UserControl Show(object rootModel, UserControl control)
        {
            Window view = (Window)ViewLocator.LocateForModel(rootModel, null, null);
            object content = view.Content;
            view.Content = null;
            control.Content = content;
            control.DataContext = rootModel;
            return control;
        }
    }
}
