/*
 * A base for view models that provides property change notification and a collection of command
 * bindings built from routed-command handlers. It also keeps the dispatcher of the constructing
 * thread, a disposed flag, and a CurrentCursor that views can bind to show a wait cursor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Threading;

namespace Ralvenor.Library.MVVM
{
	public class ViewModelBase : INotifyPropertyChanged, IDisposable
	{
		public ViewModelBase()
		{
			this.currentDispatcher = Dispatcher.CurrentDispatcher;
			this.commandBindings = new CommandBindingCollection();
		}

		#region Diagnostics

		/// <summary>
		/// Calls to this method are compiled in only where a conditional symbol spelled exactly
		/// Debug is defined, because symbols are case-sensitive.
		/// </summary>
		[Conditional("Debug")]
		[DebuggerStepThrough]
		protected void VerifyCalledOnUIThread()
		{
			Dispatcher currentDispatcher = this.currentDispatcher;
			Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
		}

		[Conditional("Debug")]
		[DebuggerStepThrough]
		protected void CheckPropertyName(string propertyName)
		{
			var descriptor = System.ComponentModel.TypeDescriptor.GetProperties(this)[propertyName];

		}

		#endregion // Diagnostics

		/// <summary>
		/// Each call creates a new RoutedCommand and adds a binding to its handlers in
		/// CommandBindings. A routed command reaches these handlers only once the bindings are
		/// attached to an element on the command's route.
		/// </summary>
		protected ICommand bindRoutedCommand(System.Windows.Input.ExecutedRoutedEventHandler executeHandler, System.Windows.Input.CanExecuteRoutedEventHandler canExecuteHandler)
		{
			CommandBinding binding = null;
			RoutedCommand command = new RoutedCommand();
			binding = new CommandBinding(command, executeHandler, canExecuteHandler);
			CommandBindings.Add(binding);

			return command;
		}


		public System.Windows.Input.CommandBindingCollection CommandBindings
		{
			get
			{
				return this.commandBindings;
			}
		}

		public bool IsApplicationLicenseOK { get; set; }
		public bool IsApplicationRegistrated { get; set; }

		public virtual string DisplayName { get; protected set; }


		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Does nothing when no one has subscribed; the name given must match the bound property
		/// for views to refresh.
		/// </summary>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}


		#endregion // INotifyPropertyChanged Members


		private readonly Dispatcher currentDispatcher;
		private readonly CommandBindingCollection commandBindings;

		/// <summary>
		/// Invoked when this object is being removed from the application 
		/// and will be subject to garbage collection.
		/// </summary>
		public void Dispose()
		{
			this.OnDispose(true);
			GC.SuppressFinalize(this);
		}

		protected bool disposed = false;

		/// <summary>
		/// Only sets the disposed flag; Dispose calls this with true.
		/// </summary>
		protected virtual void OnDispose(bool disposing)
		{
			this.disposed = true;
		}

        /// <summary>
        /// Sets the field directly, so PropertyChanged is not raised and bound views keep showing
        /// the previous cursor.
        /// </summary>
        protected void ResetCursor()
        {
            this.currentCursor = Cursors.Arrow;
        }
		/// <summary>
		/// Calls must pair with SetCursorDefault and must not nest. For example, calling this twice
		/// stores Wait as the old cursor, so the next restore leaves Wait showing.
		/// </summary>
		protected void SetCursorWait()
		{
            oldCursor = this.CurrentCursor;
            this.CurrentCursor = Cursors.Wait;
        }
		protected void SetCursorDefault()
		{
            this.CurrentCursor = this.oldCursor;
        }

        System.Windows.Input.Cursor currentCursor;
        public System.Windows.Input.Cursor CurrentCursor
        {
            get { return this.currentCursor; }
            set
            {
                // The comparison is by reference, and assigning the same cursor raises no event.
                if (this.currentCursor != value)
                {
                    currentCursor = value;
                    this.RaisePropertyChangedEvent("CurrentCursor");
                }
            }
        }
        System.Windows.Input.Cursor oldCursor;
	}
}
