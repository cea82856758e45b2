/*
 * Collects driver trace messages on a background loop and sends each line to a log file, to an
 * on-screen list, to both or to neither, as the trace destination setting says. A single instance
 * is created on first read of Instance and captures the task scheduler of the calling thread's
 * synchronization context, so that first read has to happen on the UI thread. The loop takes items
 * from the driver's trace queue, splits each message into lines, and routes every line on that
 * captured scheduler, waiting for each one before the next. The copy and clear commands work on
 * the same collection the loop fills.
 */
using MBusTerminal.ViewModels;
using Ralvenor.Library.MVVM;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Ralvenor.Drivers;
using System.IO.Ports;

namespace MBusTerminal.ViewModels
{
    public class TraceViewModel : ViewModelBase {

        //--------------------------------------------------------------------

        public class TraceStringCollection : ObservableCollectionDispatch<Models.ApplicationTraceData> {
        }

        //--------------------------------------------------------------------

        public const string TraceFileName = "mbus_terminal.log";

        /// <summary>
        /// Read again for every trace item, so a change of destination takes effect from the next
        /// item on.
        /// </summary>
        Properties.Settings settings;

        RelayCommand traceCopyAllCommand;
        RelayCommand traceCopySelectedCommand;
        RelayCommand traceClearAllCommand;

        /// <summary>
        /// Shared between the background loop, which adds to it through the UI scheduler, and the
        /// commands, which copy or clear it.
        /// </summary>
        TraceStringCollection traceStringCollection;
        string traceFilePathName;
        TaskScheduler uiTaskScheduler;

        //--------------------------------------------------------------------

        static TraceViewModel instance;
        private TraceViewModel() {
            this.settings = Properties.Settings.Default;
            // Must be captured before initializeTracer starts the loop, because every routing task
            // is queued on this scheduler.
            this.uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            this.traceStringCollection = new TraceStringCollection();
            this.initializeTracer();
        }

        public static TraceViewModel Instance {
            get {
                if (instance == null) {
                    instance = new TraceViewModel();
                }
                return instance;
            }
        }

        public string TraceFilePathName {
            get {
                return this.traceFilePathName;
            }
            set {
                this.traceFilePathName = value;
            }
        }

        /// <summary>
        /// Initialize the tracer thread.
        /// </summary>
        private void initializeTracer() {

            // Runs for the life of the process; DequeueWait blocks the loop until the driver
            // queues another item.
            Task.Factory.StartNew(() => {

                while (true) {

                    // Wait for next inbound trace data.
                    DriverBase4.TraceData traceData = DriverBase4.TraceQueue.DequeueWait();

                    // Skip the item if trace is disabled.
                    if (this.settings.SetupTraceDestination == (int) Configurations.TraceDestinationEnum.None) {
                        // Items that arrive while tracing is off are dropped, not kept for later.
                        continue;
                    }

                    // Split messages on newline.
                    foreach (string traceMsg in traceData.Message.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)) {

                        // Every line of one message keeps the message's source, direction and
                        // ticks, so all of them show the same time. Splitting "A\r\nB\n" on '\n'
                        // gives "A\r" and "B", because the trailing empty entry is removed.
                        Models.ApplicationTraceData viewData = new Models.ApplicationTraceData(
                            traceData.Source,
                            traceMsg,
                            traceData.Direction,
                            traceData.Ticks);

                        // Wait keeps lines in arrival order and stops the loop from running ahead
                        // of the UI; the destination is read again here, so it can differ from the
                        // check above.
                        Task.Factory.StartNew(() => {

                            if (this.settings.SetupTraceDestination == (int) Configurations.TraceDestinationEnum.File ||
                                this.settings.SetupTraceDestination == (int) Configurations.TraceDestinationEnum.All) {
                                this.traceToFile(viewData);
                            }

                            if (this.settings.SetupTraceDestination == (int) Configurations.TraceDestinationEnum.Application ||
                                this.settings.SetupTraceDestination == (int) Configurations.TraceDestinationEnum.All) {
                                TraceList.Add(viewData);
                            }

                        }, Task.Factory.CancellationToken, TaskCreationOptions.None, this.uiTaskScheduler).Wait();
                    }
                }
            });
        }

        private void traceToFile(Models.ApplicationTraceData traceData) {
            // Built from the settings path on every call, so a changed trace folder is used from
            // the next line on.
            string fullFilePathName = System.IO.Path.GetFullPath(System.IO.Path.Combine(this.settings.SetupTraceFilePath, TraceFileName));
            System.IO.FileStream fileStream = null;
            System.IO.TextWriter textWriter = null;

            try {
                // The file is opened in append mode and closed again for each line; FileShare.Read
                // lets other programs read the log while it is open.
                fileStream = new System.IO.FileStream(fullFilePathName, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                textWriter = new System.IO.StreamWriter(fileStream);
                // {0,-12} left-aligns the ticks in 12 characters, so 12345 is followed by seven
                // padding spaces before the direction.
                textWriter.WriteLine("{0,-12} {1} {2}", traceData.Ticks, traceData.Direction, traceData.Message);
            }
            catch {
                // A failure to open or write leaves this line out of the file, and tracing carries
                // on.
                ;
            }
            finally {
                // The writer is closed first so it flushes its buffered text into the stream
                // before the stream itself is closed.
                if (textWriter != null) { textWriter.Close(); }
                if (fileStream != null) { fileStream.Close(); }
            }
        }

        #region Command, Copy All

        /// <summary>
        /// Get the copy all relay command.
        /// </summary>
        public System.Windows.Input.ICommand TraceCopyAllCommand {
            get {
                if (this.traceCopyAllCommand == null) {
                    this.traceCopyAllCommand = new RelayCommand(TraceCopyAllExecute, TraceCopyAllCanExecute);
                }
                return this.traceCopyAllCommand;
            }
        }

        /// <summary>
        /// Copy complete trace list to clipboard.
        /// </summary>
        public void TraceCopyAllExecute(object parameter) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Each entry's ToString text goes on its own line, in list order.
            foreach (Models.ApplicationTraceData app in this.traceStringCollection) {
                sb.AppendLine(app.ToString());
            }

            System.Windows.Clipboard.SetText(sb.ToString());
        }

        public bool TraceCopyAllCanExecute(object parameter) {
            // The command is enabled only while the list holds at least one entry.
            return TraceList.Count > 0;
        }

        #endregion

        #region Command, Copy selected

        public System.Windows.Input.ICommand TraceCopySelectedCommand {
            get {
                if (this.traceCopySelectedCommand == null) {
                    this.traceCopySelectedCommand = new RelayCommand(TraceCopySelectedExecute, TraceCopySelectedCanExecute);
                }
                return this.traceCopySelectedCommand;
            }
        }

        public void TraceCopySelectedExecute(object parameter) {
            // Copies the entry at the current position of the collection's default view, the view
            // WPF keeps for this collection.
            System.Windows.Clipboard.SetText((System.Windows.Data.CollectionViewSource.GetDefaultView(this.traceStringCollection).CurrentItem as Models.ApplicationTraceData).ToString());
        }

        public bool TraceCopySelectedCanExecute(object parameter) {
            // Uses the same non-empty test as copy all.
            return TraceList.Count > 0;
        }

        #endregion

        #region Command, Clear all

        /// <summary>
        /// Get the clear all messages command.
        /// </summary>
        public System.Windows.Input.ICommand TraceClearAllCommand {
            get {
                if (this.traceClearAllCommand == null) {
                    this.traceClearAllCommand = new RelayCommand(TraceClearAllExecute, TraceClearAllCanExecute);
                }
                return this.traceClearAllCommand;
            }
        }

        /// <summary>
        /// Clear all traces.
        /// </summary>
        public void TraceClearAllExecute(object parameter) {
            // Only the on-screen list is emptied; the log file is left as it is.
            this.traceStringCollection.Clear();
        }

        public bool TraceClearAllCanExecute(object parameter) {
            return TraceList.Count > 0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get trace list.
        /// </summary>
        public TraceStringCollection TraceList {
            get {
                return this.traceStringCollection;
            }
        }

        #endregion
    }
}
