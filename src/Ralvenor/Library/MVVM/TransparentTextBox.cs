using System.Windows;
using System.Windows.Controls;

namespace Ralvenor.Library.MVVM
{
    public class TransparentTextBox : TextBox
    {
        public TransparentTextBox()
        {
            this.Loaded += new RoutedEventHandler(TransparentTextBox_Loaded);
        }

        private void TransparentTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing in Loaded means text set before loading is not pushed to the source.
            // Loaded comes again after each unload, so the handler is first removed.
            this.TextChanged -= new TextChangedEventHandler(TransparentTextBox_TextChanged);
            this.TextChanged += new TextChangedEventHandler(TransparentTextBox_TextChanged);
        }

        /// <summary>
        /// Pushes the text to the bound source on every change, whatever the binding's
        /// UpdateSourceTrigger says.
        /// </summary>
        private void TransparentTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var source = sender as TextBox;
            if (source != null)
            {
                var bexp = source.GetBindingExpression(TextBox.TextProperty);
                if (bexp != null)
                    bexp.UpdateSource();
            }
        }
    }
}
