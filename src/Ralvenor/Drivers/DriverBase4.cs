/*
 * Trace entries from all driver instances meet in one static queue, so a single reader can drain
 * them in arrival order with DequeueWait. The level and the queue switch are static as well and
 * apply to every instance at once. buildTraceMessageFormat turns a byte range into the text of
 * such an entry.
 */
using System;
using System.Collections.Concurrent;
using System.Text;

namespace Ralvenor.Drivers
{
    /// <summary>
    /// Base of the drivers and protocol layers: traces a message when its level is below
    /// DriverTraceLevel, into the static TraceQueue while UseTraceQueue is set.
    /// </summary>
    public class DriverBase4
    {
        public enum TraceDirections
        {
            trcIn,
            trcOut,
            trcInOut
        }

        public enum TraceLevels
        {
            Error = 0,
            Command = 1,
            Info = 2,
            Debug = 3
        }

        /// <summary>
        /// Holds one queued trace entry.
        /// </summary>
        public class TraceData
        {
            public string Source { get; set; }
            public string Message { get; set; }
            public TraceDirections Direction { get; set; }
            /// <summary>
            /// Holds Environment.TickCount at the moment of tracing: a 32-bit millisecond counter
            /// that wraps around, stored widened to long.
            /// </summary>
            public long Ticks { get; set; }
        }

        /// <summary>
        /// Queue of traced messages; DequeueWait blocks until one arrives.
        /// </summary>
        public class TraceDataQueue : BlockingCollection<TraceData>
        {
            public TraceData DequeueWait()
            {
                return this.Take();
            }
        }

        public delegate void DriverTraceInterfaceMethode(TraceData traceData);

        /// <summary>
        /// Set only by the second constructor; it stays null when the parameterless one is used.
        /// </summary>
        protected DriverTraceInterfaceMethode traceMethode;

        public static bool UseTraceQueue { get; set; }

        public static int DriverTraceLevel { get; set; }

        /// <summary>
        /// Shared by every instance; BlockingCollection's default store keeps entries first in,
        /// first out.
        /// </summary>
        public static readonly TraceDataQueue TraceQueue = new TraceDataQueue();

        public DriverBase4()
        {
        }

        public DriverBase4(DriverTraceInterfaceMethode traceMethode)
        {
            this.traceMethode = traceMethode;
        }

        /// <summary>
        /// Forwards to the int overload with the enum's numeric value.
        /// </summary>
        protected void traceMessageLevel(TraceLevels level, string source, string message, TraceDirections direction)
        {
            this.traceMessageLevel((int)level, source, message, direction);
        }

        /// <summary>
        /// Takes a plain int, so callers can trace at levels beyond the named ones.
        /// </summary>
        protected void traceMessageLevel(int level, string source, string message, TraceDirections direction)
        {
            // Only levels strictly below DriverTraceLevel pass: with DriverTraceLevel 2, Error (0)
            // and Command (1) are traced, Info and Debug are not, and the default 0 traces
            // nothing.
            if (level >= DriverTraceLevel)
                return;

            if (UseTraceQueue)
                TraceQueue.Add(new TraceData { Source = source, Message = message, Direction = direction, Ticks = Environment.TickCount });
        }

        /// <summary>
        /// Formats data[start] through data[start + length - 1] with itemFormat, separated by
        /// single spaces: bytes 0x10 0x5B 0x01 with "{0:X2}" give "10 5B 01", and length 0 gives an
        /// empty string.
        /// </summary>
        protected string buildTraceMessageFormat(byte[] data, int start, int length, string itemFormat)
        {
            StringBuilder text = new StringBuilder();
            for (int i = start; i < start + length; i++)
            {
                if (i > start)
                    text.Append(' ');
                text.AppendFormat(itemFormat, data[i]);
            }
            return text.ToString();
        }
    }
}
