using System.Drawing.Printing;
using System.Windows;

namespace Ralvenor.Library.MVVM {
    /// <summary>
    /// Defines the dialog service interface.
    /// </summary>
    /// <seealso cref="IDialogServiceWindowHost"/>
    public interface IDialogService
    {
        /// <summary>
        /// Gets the open file dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="path">The path. Null or empty for current directory.</param>
        /// <param name="filter">The filter string.</param>
        /// <returns></returns>
        string[] GetOpenFileDialog(string title, string path, string filter);

        /// <summary>
        /// Gets the save file dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="path">The path. Null or empty for current directory.</param>
        /// <param name="filter">The filter string.</param>
        /// <returns></returns>
        string GetSaveFileDialog(string title, string path, string filter);

        /// <summary>
        /// Gets the directory dialog.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="startPath">The start path.</param>
        /// <returns></returns>
        string GetDirectoryDialog(string title, string startPath);

        /// <summary>
        /// Gets the message dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="messageButtons">The message buttons. See <see cref="MessageButtons"/> for valid values.</param>
        /// <param name="defaultButton">The default button: 1..3 .</param>
        /// <param name="image">The image. See <see cref="MessageImages"/> for valid values.</param>
        /// <returns></returns>
        DialogService.Results GetMessageDialog(string message, string title, WindowMessage.MessageButtons messageButtons,
            int defaultButton, WindowMessage.MessageImages image);

        /// <summary>
        /// Shows the window dialog.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        void ShowWindowDialog(ViewModelBase viewModel);

        /// <summary>
        /// Gets the page setup dialog.
        /// </summary>
        /// <param name="pageSettings"></param>
        /// <returns></returns>
        PageSettings GetPageSetupDialog(PageSettings pageSettings);
    }


    /// <summary>
    /// Defines the window interface. Must be implemented by class which host
    /// a dialog service which is registered as a resource.
    /// </summary>
    /// <seealso cref="IDialogService"/>
    public interface IDialogServiceWindowHost
    {
        /// <summary>
        /// Sets the current window.
        /// </summary>
        Window CurrentWindow { set; }

    }
}
