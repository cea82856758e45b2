using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.Drivers.DriverMBus.Models;
using System.Threading;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer
{
    /// <summary>
    /// Class ProtocolLayer is base class for other layer implementations
    /// </summary>
    public class ProtocolLayer : DriverBase4
    {
        /// <summary>
        /// List of all protocol stack relevant configuration parameters
        /// </summary>
        public enum Parameters
        {
            /// <summary>
            /// Receive timeput in ms
            /// </summary>
            ReceiveTimeout
        }

        /// <summary>
        /// Name of the layer used for tracing
        /// </summary>
        protected string layerName;

        private ProtocolLayer upperLayer;
        /// <summary>
        /// Upper layer in the stack
        /// </summary>
        public ProtocolLayer UpperLayer
        {
            get { return upperLayer; }
            set { upperLayer = value; }
        }

        private ProtocolLayer lowerLayer;
        /// <summary>
        /// Lower layer in the stack
        /// </summary>
        public ProtocolLayer LowerLayer
        {
            get { return lowerLayer; }
            set { lowerLayer = value; }
        }

        private ProtocolLayerMessageQueue messageQueue;

        private Thread messageThread;

        private bool runMessageLoop;

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ProtocolLayer()
        {
            this.messageQueue = new ProtocolLayerMessageQueue();
            // The thread is created once per layer and a Thread can only be started once, so a
            // layer cannot be started again after Stop.
            this.messageThread = new Thread(messageLoop);
        }

        /// <summary>
        /// Constructor with layer name
        /// </summary>
        /// <param name="layerName"></param>
        public ProtocolLayer(string layerName)
        {
            this.messageQueue = new ProtocolLayerMessageQueue();
            this.messageThread = new Thread(messageLoop);
            this.layerName = layerName;
        }

        /// <summary>
        /// Start all threads the class uses
        /// </summary>
        public void Start()
        {
            // The flag must be set before the thread starts, or the loop condition is false on
            // entry and the thread exits at once.
            this.runMessageLoop = true;
            this.messageThread.Start();
        }

        /// <summary>
        /// Stop all threads the class uses
        /// </summary>
        public void Stop()
        {
            // Abort raises ThreadAbortException inside the loop, which clears the flag; Join waits
            // at most 2000 ms for the thread to end.
            this.messageThread.Abort();
            this.messageThread.Join(2000);
        }

        /// <summary>
        /// This is the message loop for this layer
        /// FIFO is done by enqueue and dequeue
        /// During processing messages could be put to the end of queue
        /// If no message has arrived the thread sleeps until one arrives
        /// </summary>
        private void messageLoop()
        {
            this.traceMessageLevel(TraceLevels.Debug, 
                this.layerName,
                String.Format("Layer message loop running"),
                TraceDirections.trcInOut);

            ProtocolLayerMessage message = null;
            // The loop ends only when the flag is cleared, which happens here only through the
            // abort handler.
            while (this.runMessageLoop)
            {
                try
                {
                    /// Wait for a message, sleep until message has arrived 
                    message = this.messageQueue.DequeueWait();
                    // Each message is processed on this layer's own thread, one at a time, in
                    // queue order.
                    this.processMessage(message);
                }
                catch (ThreadAbortException)
                {
                    /// Stop has been called
                    this.runMessageLoop = false;
                }
                catch (Exception ex)
                {
                    this.traceMessageLevel(
                        TraceLevels.Error,
                        this.layerName,
                        "Error: " + ex.Message,
                        TraceDirections.trcInOut);

                    // A processing failure is not rethrown; it is wrapped as an InternalUp error
                    // message and queued to this same layer, so processMessage handles its own
                    // errors.
                    ProtocolLayerMessage errorMessage = new ProtocolLayerMessage();

                    errorMessage.MessageType = ProtocolLayerMessage.MessageTypes.InternalUp;
                    errorMessage.MessageKind = ProtocolLayerMessage.MessageKinds.Error;
                    errorMessage.LayerData = new DriverData();
                    errorMessage.LayerData.DriverException = ex;

                    // If processing the error message throws again, another error message is
                    // queued, so a layer that always throws keeps looping on errors.
                    this.messageQueue.Enqueue(errorMessage);
                }
            }
        }

        /// <summary>
        /// Receive a message from up or down layer and process it
        /// </summary>
        /// <param name="message">Message to process</param>
        public void ReceiveMessage(ProtocolLayerMessage message)
        {
            // Messages sent before Start, or after the abort handler has cleared the flag, are
            // dropped without notice.
            if (this.runMessageLoop)
            {
                this.messageQueue.Enqueue(message);
            }
        }

        /// <summary>
        /// Process a message taken from the queue, implemented by derived layers
        /// </summary>
        /// <param name="message">Message to process</param>
        protected virtual void processMessage(ProtocolLayerMessage message)
        {
            // Every layer must override this; otherwise each message produces an error message
            // that fails the same way.
            throw new NotImplementedException("Base class methode called");
        }
    }
}
