/*
 * Code-behind of the main window; its constructor only loads the XAML-defined layout.
 */
using System.Windows;

namespace MBusTerminal
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
