using System.Windows;
using System.Windows.Controls;

namespace Ralvenor.Library.MVVM
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : Window
    {
        /// <summary>
        /// Window showing its DataContext, titled by its WindowTitle.
        /// </summary>
        public DialogWindow()
        {
            InitializeComponent();
        }
    }
}
