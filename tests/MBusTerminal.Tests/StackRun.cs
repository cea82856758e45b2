using System;
using System.Linq;
using System.Threading.Tasks;
using Ralvenor.Drivers;
using Ralvenor.Drivers.DriverMBus;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MBusTerminal.Tests
{
    /// <summary>
    /// The stack as the program builds it, run without a port: frames out are read from the
    /// driver trace, frames in are fed through the PHY's ParseTelegram.
    /// </summary>
    public sealed class StackRun : IDisposable
    {
        public readonly DriverMBus Driver = new DriverMBus();

        public StackRun()
        {
            DriverBase4.UseTraceQueue = true;
            DriverBase4.DriverTraceLevel = 4;
            DriverBase4.TraceData stale;
            while (DriverBase4.TraceQueue.TryTake(out stale)) { }
            Driver.InitStack(ProtocolStack.StackTypes.Standard);
        }

        /// <summary>The next frame the PHY sends, as "10 40 05 45 16".</summary>
        public string SentFrame()
        {
            DriverBase4.TraceData data;
            while (DriverBase4.TraceQueue.TryTake(out data, 5000))
            {
                if (data.Source == "PHY" && data.Direction == DriverBase4.TraceDirections.trcOut)
                    return data.Message;
            }
            throw new TimeoutException("no frame sent");
        }

        public void Feed(string frame)
        {
            Assert.True((Driver.Stack.BottomLayer as IMBusPhysicalTest).ParseTelegram(frame.Replace(" ", "")));
        }

        /// <summary>A long frame around C, A, CI and data ("08 05 72 ..."), with L and checksum.</summary>
        public static string LongFrame(string body)
        {
            byte[] bytes = body.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
            int sum = bytes.Sum(b => b);
            return string.Format("68 {0:X2} {0:X2} 68 {1} {2:X2} 16", bytes.Length, body, sum & 0xFF);
        }

        /// <summary>Runs a blocking master request and hands back its task once its frame is sent.</summary>
        public Task<T> Request<T>(Func<DriverMBus, T> request, out string sentFrame)
        {
            Task<T> task = Task.Run(() => request(Driver));
            sentFrame = SentFrame();
            return task;
        }

        public void Dispose()
        {
            Driver.Reset();
        }
    }
}
