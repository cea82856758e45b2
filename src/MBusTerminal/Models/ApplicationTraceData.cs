using Ralvenor.Drivers;

namespace MBusTerminal.Models
{
    /// <summary>
    /// One line of the driver trace as the trace pane shows it.
    /// </summary>
    public class ApplicationTraceData
    {
        public ApplicationTraceData(string source, string message, DriverBase4.TraceDirections direction, long ticks)
        {
            Source = source;
            Message = message;
            Direction = direction;
            Ticks = ticks;
        }

        public string Source { get; }
        public string Message { get; }
        public DriverBase4.TraceDirections Direction { get; }
        public long Ticks { get; }

        /// <summary>
        /// The line as it is copied to the clipboard, in the format of the trace file.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0,-12} {1} {2}", Ticks, Direction, Message);
        }
    }
}
