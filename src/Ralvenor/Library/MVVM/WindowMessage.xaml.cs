/*
 * Shows a message box built from three XAML buttons and three icons, and records which choice
 * closed it. init gathers the named controls into fixed arrays. The Buttons setter relabels and
 * reveals buttons from the left and stores in buttonResults what each one returns. Each click
 * handler copies its slot into MessageResult before closing. ButtonDefault must be set before
 * Buttons, because the default flag is applied only inside the Buttons setter. Any close that does
 * not come from a button yields Cancel.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace Ralvenor.Library.MVVM
{
    public partial class WindowMessage : Window
    {
        /// <summary>
        /// These are the window-style index and the system-menu bit used in Window_Loaded; clearing
        /// the bit removes the title-bar menu and its close box.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;
        /// <summary>
        /// Sizes all three arrays: buttons, images and buttonResults each have three slots,
        /// matching button1 to button3 and the three icons.
        /// </summary>
        private const int constMaxButtons = 3;

        public enum MessageButtons { None, Ok, YesNo, YesNoCancel , OkCancel };
        public enum MessageImages { None, Exclamation, Question , Error };
        public enum MessageResults { None, Yes, No, Cancel, Ok };

        private string message = "";
        private string title = "Message";
        /// <summary>
        /// Zero-based index into buttons of the one marked IsDefault, so that Enter activates it; a
        /// value outside 0 to 2, or beyond the shown buttons, leaves no default.
        /// </summary>
        private int buttonDefault;
        private System.Windows.Controls.Button[] buttons;
        private Image[] images;
        /// <summary>
        /// Holds the result for each slot and runs parallel to buttons; the matching click handler
        /// returns it.
        /// </summary>
        private MessageResults[] buttonResults;

        private MessageImages messageImage;
        private MessageButtons messageButtons;
        private MessageResults messageResult;
        /// <summary>
        /// Only closeFromButton sets this, so Window_Closing can tell a button close from any other
        /// close.
        /// </summary>
        private bool isCloseFromButton;

        #region EXTERN
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion

        public string TitleText
        {
            get { return title; }
            set
            {
                title = value;
                this.Title = title;
            }
        }

        public MessageImages MessageImage
        {
            set
            {
                messageImage = value;
                // Every icon is hidden first, so None leaves all of them hidden and each other
                // value shows exactly one.
                foreach (Image i in images)
                {
                    i.Visibility = Visibility.Hidden;
                }
                switch (messageImage)
                {
                    case MessageImages.Exclamation: images[0].Visibility = Visibility.Visible; break;
                    case MessageImages.Question: images[1].Visibility = Visibility.Visible; break;
                    case MessageImages.Error: images[2].Visibility = Visibility.Visible; break;
                }
            }
        }

        public int ButtonDefault
        {
            get { return buttonDefault; }
            set
            {
                // This value is only stored; the IsDefault flags change the next time Buttons is
                // set.
                buttonDefault=value;
            }
        }

        public MessageResults MessageResult
        {
            get { return messageResult; }
        }

        public MessageButtons Buttons
        {
            set
            {
                messageButtons = value;
                // Every slot is reset first, so an earlier layout leaves no stale label, default
                // flag or result.
                foreach (Button b in buttons)
                {
                    hideButton(b);
                }
                buttonResults[0] = MessageResults.None;
                buttonResults[1] = MessageResults.None;
                buttonResults[2] = MessageResults.None;

                // Buttons fill slots from the left. For example, YesNo with ButtonDefault 1 shows
                // Yes and No and makes No the default, so Enter sets MessageResult to No. None
                // leaves every button hidden with result None.
                switch (messageButtons)
                {
                    case MessageButtons.Ok:
                        showButton(this.button1, "Ok");
                        buttonResults[0] = MessageResults.Ok;
                        button1.IsDefault = buttonDefault==0;
                        break;
                    case MessageButtons.OkCancel:
                        showButton(this.button1, "Ok");
                        buttonResults[0] = MessageResults.Ok;
                        button1.IsDefault = buttonDefault == 0;
                        showButton(this.button2, "Cancel");
                        buttonResults[1] = MessageResults.Cancel;
                        button2.IsDefault = buttonDefault == 1;
                        break;
                    case MessageButtons.YesNo:
                        showButton(this.button1, "Yes");
                        buttonResults[0] = MessageResults.Yes;
                        button1.IsDefault = buttonDefault == 0;
                        showButton(this.button2, "No");
                        buttonResults[1] = MessageResults.No;
                        button2.IsDefault = buttonDefault == 1;
                        break;
                    case MessageButtons.YesNoCancel:
                        showButton(this.button1, "Yes");
                        buttonResults[0] = MessageResults.Yes;
                        button1.IsDefault = buttonDefault == 0;
                        showButton(this.button2, "No");
                        buttonResults[1] = MessageResults.No;
                        button2.IsDefault = buttonDefault == 1;
                        showButton(this.button3, "Cancel");
                        buttonResults[2] = MessageResults.Cancel;
                        button3.IsDefault = buttonDefault == 2;
                        break;
                }

            }
        }

        /// <summary>
        /// A shown button gets a minimum width of 70 and a left gap of 5, which spaces it from its
        /// neighbour.
        /// </summary>
        private void showButton(Button b, string content)
        {
            b.Content = content;
            b.Visibility = Visibility.Visible;
            b.MinWidth = 70;
            b.Margin = new Thickness(5, 5, 0, 5);
        }

        /// <summary>
        /// Hidden elements still take part in layout in WPF, so the content, minimum width and left
        /// margin are cleared to make the slot as small as it can be.
        /// </summary>
        private void hideButton(Button b)
        {
            b.Visibility = Visibility.Hidden;
            b.Content = "";
            b.MinWidth = 0;
            b.Margin = new Thickness(0, 5, 0, 5);
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                textBlockMessage.Text = message;
            }
        }

        public WindowMessage()
        {
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Order matters here: Message and TitleText push their values into controls, and
        /// ButtonDefault has to come before Buttons for the default flag to take effect.
        /// </summary>
        public WindowMessage(Window owner, String msg, String title, MessageButtons buttons, int buttonDefault, MessageImages image)
        {
            InitializeComponent();
            init();
            this.Owner = owner;
            this.Message = msg;
            this.TitleText = title;
            this.ButtonDefault = buttonDefault;
            this.Buttons = buttons;
            this.MessageImage = image;
        }

        /// <summary>
        /// This must run after InitializeComponent because it reads the named XAML controls; both
        /// constructors call it before any setter uses the arrays.
        /// </summary>
        private void init()
        {
            buttons = new Button[constMaxButtons];
            buttons[0] = this.button1;
            buttons[1] = this.button2;
            buttons[2] = this.button3;

            images = new Image[constMaxButtons];
            images[0] = this.imageExclamation;
            images[1] = this.imageQuestion;
            images[2] = this.imageError;
            images[0].Visibility = Visibility.Hidden;
            images[1].Visibility = Visibility.Hidden;
            images[2].Visibility = Visibility.Hidden;

            buttonResults = new MessageResults[constMaxButtons];
            buttonResults[0] = MessageResults.None;
            buttonResults[1] = MessageResults.None;
            buttonResults[2] = MessageResults.None;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The result comes from buttonResults, not from the button's label.
            messageResult = buttonResults[0];
            closeFromButton();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            messageResult = buttonResults[1];
            closeFromButton();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            messageResult = buttonResults[2];
            closeFromButton();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // By Loaded the window has its HWND; in the constructor Handle would still be zero.
            var hwnd = new WindowInteropHelper(this).Handle;
            // The current style is read, only WS_SYSMENU is cleared, and the style is written
            // back, so the other style bits are kept.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close by any other route, such as a Close call from code, reports Cancel even when
            // no Cancel button was shown.
            if (!isCloseFromButton)
            {
                messageResult = MessageResults.Cancel;
            }
        }

        private void closeFromButton()
        {
            // The flag is set before Close because Close raises Closing synchronously.
            isCloseFromButton = true;
            this.Close();
        }
    }
}
