/*
 * Wraps file, folder, page-setup and message dialogs behind IDialogService, so view models get
 * plain values back instead of handling dialog objects. Each method builds a new dialog, shows it
 * modally and turns the outcome into a value. A cancelled dialog gives an empty array, an empty
 * string, Results.None or the settings passed in. Page setup and folder browsing use Windows Forms
 * dialogs, while open and save use the WPF ones from Microsoft.Win32, so the aliases below pin
 * each name. ShowWindowDialog hosts a view model in a DialogWindow owned by the application's main
 * window.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using Microsoft.Win32;
using PageSetupDialog = System.Windows.Forms.PageSetupDialog;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace Ralvenor.Library.MVVM
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Picks the image shown in a message dialog.
        /// </summary>
        public enum MessageTypes
        {
            Question,
            Error,
            Information,
        }
        /// <summary>
        /// The outcome of GetMessageDialog, mapped from the message window's own result values.
        /// </summary>
        public enum Results
        {
            None,
            OK,

            Yes,
            No,
            Cancel,
        }

        /// <summary>
        /// Copies margins, paper size and orientation into a fresh PageSettings for the dialog to
        /// edit, so the caller's margins and orientation stay unchanged if the user cancels. On OK
        /// the dialog's values are copied into another new instance and returned.
        /// </summary>
        public PageSettings GetPageSetupDialog(PageSettings pageSettings)
        {
            PageSettings ret = pageSettings;

            var dlg = new PageSetupDialog();
            // Lets the dialog show and convert margins in metric units where the regional settings
            // use them.
            dlg.EnableMetric = true;
            // Hides the printer button, so only page layout can be changed here.
            dlg.AllowPrinter = false;
            dlg.PageSettings = new PageSettings();
            dlg.PageSettings.Margins.Bottom = pageSettings.Margins.Bottom;
            dlg.PageSettings.Margins.Top = pageSettings.Margins.Top;
            dlg.PageSettings.Margins.Left = pageSettings.Margins.Left;
            dlg.PageSettings.Margins.Right = pageSettings.Margins.Right;
            // The paper size is set as a whole: while none is set, the getter returns a new
            // object on every read, so a kind set on it would be lost.
            dlg.PageSettings.PaperSize = pageSettings.PaperSize;
            dlg.PageSettings.Landscape = pageSettings.Landscape;

            // On cancel, ret is still the same instance the caller passed in.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ret = new PageSettings();
                ret.Margins.Bottom = dlg.PageSettings.Margins.Bottom;
                ret.Margins.Top = dlg.PageSettings.Margins.Top;
                ret.Margins.Left = dlg.PageSettings.Margins.Left;
                ret.Margins.Right = dlg.PageSettings.Margins.Right;
                ret.PaperSize = dlg.PageSettings.PaperSize;
                ret.Landscape = dlg.PageSettings.Landscape;
            }
            return ret;
        }
        /// <summary>
        /// Because Multiselect is false, the result holds at most one path, and it is an empty
        /// array when the user cancels.
        /// </summary>
        public string[] GetOpenFileDialog(string title, string path, string filter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = path;
            // Puts the process's current directory back after the dialog closes, so browsing here
            // leaves relative paths elsewhere unaffected.
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = title;
            openFileDialog.Filter = filter;
            
            // ShowDialog returns a nullable bool, and .Value treats it as a plain bool.
            if (openFileDialog.ShowDialog().Value) return openFileDialog.FileNames;
            return new string[0];
        }
        /// <summary>
        /// Returns the chosen path, or an empty string when the user cancels.
        /// </summary>
        public string GetSaveFileDialog(string title, string path, string filter)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = path;
            saveFileDialog.Title = title;
            saveFileDialog.Filter = filter;

            if (saveFileDialog.ShowDialog().Value) return saveFileDialog.FileName;
            return "";
        }
        public string GetDirectoryDialog(string title, string startPath)
        {
            FolderBrowserDialog openFolderDialog = new FolderBrowserDialog();
            openFolderDialog.SelectedPath = startPath;

            // On any result other than OK, the caller gets an empty string.
            if (openFolderDialog.ShowDialog() == DialogResult.OK) return openFolderDialog.SelectedPath;
            return "";
        }
        /// <summary>
        /// Tries to make the main window the owner; if that construction throws, for example
        /// because no Application or main window is available, the dialog is built again without an
        /// owner. After the modal call, MessageResults values map to Results, and any other value
        /// gives Results.None.
        /// </summary>
        public Results GetMessageDialog(string message, string title, Ralvenor.Library.MVVM.WindowMessage.MessageButtons messageButtons, int defaultButton, Ralvenor.Library.MVVM.WindowMessage.MessageImages image)
        {
            Ralvenor.Library.MVVM.WindowMessage messageDlg = null;
            try
            {
                messageDlg = new Ralvenor.Library.MVVM.WindowMessage(System.Windows.Application.Current.MainWindow, message, title, messageButtons, defaultButton, image);
            }
            catch
            {
                messageDlg = new Ralvenor.Library.MVVM.WindowMessage(null, message, title, messageButtons, defaultButton, image);
            }
            messageDlg.ShowDialog();

            if (messageDlg.MessageResult == Ralvenor.Library.MVVM.WindowMessage.MessageResults.Yes) return Results.Yes;
            else if (messageDlg.MessageResult == Ralvenor.Library.MVVM.WindowMessage.MessageResults.No) return Results.No;
            else if (messageDlg.MessageResult == Ralvenor.Library.MVVM.WindowMessage.MessageResults.Cancel) return Results.Cancel;
            else if (messageDlg.MessageResult == Ralvenor.Library.MVVM.WindowMessage.MessageResults.Ok) return Results.OK;
            return Results.None;
        }
        /// <summary>
        /// Shows the view model modally in a DialogWindow bound to it and owned by the main window.
        /// </summary>
        public void ShowWindowDialog(ViewModelBase viewModel)
        {
            var win = new DialogWindow
            {
                DataContext = viewModel
            };
            win.Owner = System.Windows.Application.Current.MainWindow;

            var host = viewModel as IDialogServiceWindowHost;
            // This must come before ShowDialog, which blocks until the window closes, so the view
            // model can close its own window from a command.
            if (host != null) host.CurrentWindow = win;

            win.ShowDialog();
        }
    }
}
