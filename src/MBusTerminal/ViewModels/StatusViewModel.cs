/*
 * Holds the terminal's shared status for WPF binding: one lazily created instance exposes the
 * state text, the script recorder ON/OFF text, a message and that message's background brush.
 * Callers report progress through SetApplicationStatus. It maps the enum to display text, colors
 * the message red only for an Error that has text, and asks WPF to re-query command availability.
 * ApplicationCanExecute then compares the stored text with the Idle and Error strings.
 */
using System.Windows.Input;
using System.Windows.Media;
using Ralvenor.Library.MVVM;

namespace MBusTerminal.ViewModels
{
    public class StatusViewModel : ViewModelBase, IUserApplicationStatus
    {
        #region Fields

        private string terminalState;
        private string scriptRecordState;
        private Brush messageBackColor;
        private string message;
        /// <summary>
        /// Created on the first read of Instance and shared by every caller afterwards.
        /// </summary>
        private static StatusViewModel instance;

        #endregion
        #region Ctor

        /// <summary>
        /// Private, so Instance is the only way to obtain an object. Starts as Idle with the
        /// recorder OFF. The message and brush stay null until the first SetApplicationStatus call.
        /// Setting the field directly raises no change notification.
        /// </summary>
        private StatusViewModel()
        {
            terminalState = getStateString(UserApplicationStatus.Idle);
            SetScriptRecorderStatus(false);
        }

        #endregion
        #region Properties

        public static StatusViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StatusViewModel();
                }

                return instance;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Compares display strings, not enum values. For example, after
        /// SetApplicationStatus(ProcessingScript, ...) TerminalState is "Processing script..." and
        /// this returns false. Both sides come from getStateString, so changing a label there keeps
        /// the comparison consistent.
        /// </summary>
        public bool ApplicationCanExecute()
        {
            return (TerminalState == getStateString(UserApplicationStatus.Idle) ||
                TerminalState == getStateString(UserApplicationStatus.Error));
        }

        public void SetApplicationStatus(UserApplicationStatus state, string message)
        {
            // Entering a processing state disables the commands just as Error and Idle enable
            // them, so WPF queries CanExecute again for every state. The query runs later on the
            // dispatcher, after TerminalState below is set.
            CommandManager.InvalidateRequerySuggested();

            // An Error with a null or empty message keeps the transparent background.
            if (state == UserApplicationStatus.Error && !string.IsNullOrEmpty(message))
            {
                MessageBackColor = Brushes.Red;
            }
            else
            {
                MessageBackColor = Brushes.Transparent;
            }

            TerminalState = getStateString(state);
            Message = message;
        }
        /// <summary>
        /// Any enum value without a case falls to "Idle", which ApplicationCanExecute then treats
        /// as able to run.
        /// </summary>
        private string getStateString(UserApplicationStatus state)
        {
            switch (state)
            {
                case UserApplicationStatus.EndingScript:
                    return "Script has finished";
                case UserApplicationStatus.Error:
                    return "Error";
                case UserApplicationStatus.Idle:
                    return "Idle";
                case UserApplicationStatus.Initializing:
                    return "Initializing...";
                case UserApplicationStatus.ProcessingBatch:
                    return "Processing batch...";
                case UserApplicationStatus.ProcessingCommand:
                    return "Processing command...";
                case UserApplicationStatus.ProcessingScript:
                    return "Processing script...";
                default:
                    return "Idle";
            }

        }

        /// <summary>
        /// Also called from the constructor. The values are display text, not flags.
        /// </summary>
        public void SetScriptRecorderStatus(bool state)
        {
            if (state)
            {
                ScriptRecordState = "ON";
            }
            else
            {
                ScriptRecordState = "OFF";
            }
        }
        #endregion

        #region Bindable Properties
        
        public string TerminalState
        {
            get { return terminalState; }
            set
            {
                // Skips the PropertyChanged event when the text is unchanged, so repeated
                // identical status reports cause no rebinding.
                if (terminalState == value)
                {
                    return;
                }

                terminalState = value;
                RaisePropertyChangedEvent(nameof(TerminalState));
            }
        }

        public string ScriptRecordState
        {
            get { return scriptRecordState; }
            set
            {
                if (scriptRecordState == value)
                {
                    return;
                }

                scriptRecordState = value;
                RaisePropertyChangedEvent(nameof(ScriptRecordState));
            }
        }
        public Brush MessageBackColor
        {
            get { return messageBackColor; }
            set
            {
                // Brush does not overload ==, so this is a reference comparison: a different brush
                // object with the same color still raises the event.
                if (messageBackColor == value)
                {
                    return;
                }

                messageBackColor = value;
                RaisePropertyChangedEvent(nameof(MessageBackColor));
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                if (message == value)
                {
                    return;
                }

                message = value;
                RaisePropertyChangedEvent(nameof(Message));
            }
        }
        #endregion

    }
}
