/*
 * Code-behind that only loads this user control's markup in its constructor.
 */
using System.Windows.Controls;

namespace MBusTerminal.Views
{
    public partial class SetupView : UserControl
    {
        public SetupView()
        {
            InitializeComponent();
        }
    }
}
