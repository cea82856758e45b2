using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer
{
    /// <summary>
    /// it is used between layers to transfer messages
    /// </summary>
    public class ProtocolLayerMessageQueue
    {
        /// <summary>
        /// Lock guarding enqueue and the check before waiting
        /// </summary>
        readonly ReaderWriterLockSlim lockQueue = new ReaderWriterLockSlim();
        
        /// <summary>
        /// Message queue 
        /// </summary>
        protected ConcurrentQueue<ProtocolLayerMessage> messageQueue;

        /// <summary>
        /// Event wait handle for sleeping state
        /// </summary>
        private EventWaitHandle queueHasMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolLayerMessageQueue()
        {
            this.messageQueue = new ConcurrentQueue<ProtocolLayerMessage>();
            // AutoReset: each Set wakes at most one waiter and then the handle resets itself.
            this.queueHasMessage = new EventWaitHandle(false, EventResetMode.AutoReset);
        }

        /// <summary>
        /// Put a new message to the queue 
        /// </summary>
        /// <param name="message">Message to insert</param>
        public void Enqueue(ProtocolLayerMessage message)
        {
            // Only one thread can enter the critical section at a time
            this.lockQueue.EnterWriteLock();
            try
            {
                // Enqueue and Set happen together under the lock, so a signal cannot fall between
                // the reset and the empty check in DequeueWait.
                this.messageQueue.Enqueue(message);
                this.queueHasMessage.Set();
            }
            finally
            {
                this.lockQueue.ExitWriteLock();
            }
        }

        /// <summary>
        /// Get a message from the queue
        /// </summary>
        /// <returns></returns>
        public ProtocolLayerMessage Dequeue()
        {
            ProtocolLayerMessage result;

            // We don't have to use a locking mechanism here because this request is thread-safe. If a message
            // is available we exit the method.
            if (this.messageQueue.TryDequeue(out result))
            {
                return result;
            }

            // No message available
            return null;
        }

        /// <summary>
        /// Wait for new message in the queue
        /// </summary>
        /// <returns>Received message</returns>
        public ProtocolLayerMessage DequeueWait()
        {
            ProtocolLayerMessage result = null;

            // Only one thread can enter the critical section at a time
            this.lockQueue.EnterWriteLock();
            try
            {
                // The reset clears any stale signal before the check; with the lock held, a signal
                // seen afterwards means a newer Enqueue.
                this.queueHasMessage.Reset();

                result = this.Dequeue();
                if (result != null)
                {
                    return result;
                }
            }
            finally
            {
                // The lock is released before waiting so that Enqueue can take it and signal.
                this.lockQueue.ExitWriteLock();
            }

            /// wait for new message events 
            this.queueHasMessage.WaitOne();

            // Another consumer may have taken the message after the wake-up, so the result can
            // still be null.
            result = this.Dequeue();
            if (result == null)
            {
                // On null the method waits again by recursion; each missed wake-up adds one stack
                // frame.
                result = this.DequeueWait();
            }

            return result;
        }
    }
}
