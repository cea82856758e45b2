using System.Windows;
using System.Windows.Controls;

namespace Ralvenor.Library.MVVM
{
    /// <summary>
    /// Interaction logic for RalvenorDialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : Window
    {
        /// <summary>
        /// Window with no content or behaviour of its own.
        /// </summary>
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
