using System;
using System.IO;
using System.Windows;
using MBusTerminal.ViewModels;
using Ralvenor.Library;

namespace MBusTerminal
{
    /// <summary>
    /// The start: application folders, default data files, splash screen, then the main window
    /// with its view model.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            RalvenorApplicationFolders.InitFoldersDefault();
            copyDefaultDataFiles();
            RalvenorSplasher.CreateInstance(new Uri("pack://application:,,,/MBusTerminal;component/Resources/splash.png"));

            // The main window comes first, so that it is the application's main window and not the
            // licence notice that the view model may show.
            MainWindow window = new MainWindow();
            MainViewModel viewModel = new MainViewModel();
            window.DataContext = viewModel;
            viewModel.RequestClose += (sender, args) => window.Close();
            window.Closed += (sender, args) => viewModel.Close();
            window.Show();
        }

        /// <summary>
        /// The data files shipped beside the program go to the user's data folder, where Setup
        /// looks for them, unless they are there already.
        /// </summary>
        private static void copyDefaultDataFiles()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            string target = Path.Combine(RalvenorApplicationFolders.UserApplicationData, "data");
            if (!Directory.Exists(source))
                return;

            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*.xml"))
            {
                string targetFile = Path.Combine(target, Path.GetFileName(file));
                if (!File.Exists(targetFile))
                    File.Copy(file, targetFile);
            }
        }
    }
}
