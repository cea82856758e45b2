/*
 * Code-behind whose constructor only loads the control's markup content.
 */
using System.Windows.Controls;

namespace MBusTerminal.Views
{
    public partial class ConfigView : UserControl
    {
        public ConfigView()
        {
            InitializeComponent();
        }
    }
}
