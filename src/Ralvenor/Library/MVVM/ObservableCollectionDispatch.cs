/*
 * An observable collection that raises CollectionChanged on each subscriber's own thread. Handlers
 * whose target is a DispatcherObject on another thread are marshalled through that object's
 * dispatcher. All other handlers run on the thread that changed the collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Ralvenor.Library.MVVM
{
    public class ObservableCollectionDispatch<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Overriding the event gives this class its own handler list, which OnCollectionChanged
        /// below walks.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Marks the collection as busy while handlers run, so the base class's reentrancy
            // check applies to changes made from inside a handler.
            using (BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = CollectionChanged;
                if (eventHandler == null)
                {
                    return;
                }

                foreach (NotifyCollectionChangedEventHandler del in eventHandler.GetInvocationList())
                {
                    var dispatcherObject = del.Target as DispatcherObject;
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        // Invoke waits until the handler has run, so notifications arrive in order
                        // and the collection is not changed again before that thread has seen this
                        // change.
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, del, this, e);
                    }
                    else
                    {
                        del(this, e);
                    }
                }
            }
        }
    }
}
