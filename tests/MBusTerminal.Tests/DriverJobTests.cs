using System.Linq;
using Ralvenor.Drivers;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Xunit;

namespace MBusTerminal.Tests
{
    public class DriverJobTests
    {
        [Fact]
        public void SlaveInitializationSendsSndNkeAndTakesE5AsNormalResponse()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                var task = run.Request(d => d.SlaveInitialization(5), out frame);
                Assert.Equal("10 40 05 45 16", frame);
                run.Feed("E5");
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
            }
        }

        [Fact]
        public void SlaveInitializationWithoutAnswerTimesOut()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                var task = run.Request(d => d.SlaveInitialization(7), out frame);
                Assert.True(task.Wait(6000));
                Assert.Equal(MBusResponse.ResponseKinds.Timeout, task.Result.ResponseKind);
            }
        }

        [Fact]
        public void RequestUserData2DecodesHeaderAndRecords()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                var task = run.Request(d => d.RequestUserData2(5), out frame);
                Assert.Equal("10 5B 05 60 16", frame);
                // id 12345678, KAM, version 1, water, access 0x55, status 0, no signature;
                // 32-bit volume 1234, 16-bit flow temperature 21, 8-bit error flags (FD 17) 5
                run.Feed(StackRun.LongFrame("08 05 72 78 56 34 12 2D 2C 01 07 55 00 00 00 04 13 D2 04 00 00 02 5B 15 00 01 FD 17 05"));
                Assert.True(task.Wait(2000));
                MBusDataRSPUD data = task.Result.DataRSPUD;
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
                Assert.Equal("12345678", data.Header.IdentificationNumber);
                Assert.Equal("KAM", data.Header.ManufacturerIdentification);
                Assert.Equal(1, data.Header.Version);
                Assert.Equal("Water", data.Header.DeviceType);
                Assert.Equal(0x55, data.Header.AccessNumber);
                Assert.Equal(3, data.DataBlocks.Count);
                Assert.Equal(new[] { "19", "91", "253" }, data.DataBlocks.Select(b => b.VIB.VIF));
                Assert.Equal(new[] { "1234", "21", "5" }, data.DataBlocks.Select(b => b.UD_DataValue));
                Assert.Equal("23", data.DataBlocks[2].VIB.VIFEs.Single());
            }
        }

        [Fact]
        public void TraceReachesQueueOnlyBelowDriverTraceLevel()
        {
            using (StackRun run = new StackRun())
            {
                DriverBase4.DriverTraceLevel = 3;
                run.Driver.SlaveSynchronization(1);
                System.Threading.Thread.Sleep(500);
                var traced = new System.Collections.Generic.List<DriverBase4.TraceData>();
                DriverBase4.TraceData data;
                while (DriverBase4.TraceQueue.TryTake(out data)) traced.Add(data);
                // the command is traced at level 1, the frame at level 3
                Assert.Contains(traced, t => t.Source == "DRV" && t.Message == "SynchronizeAction");
                Assert.DoesNotContain(traced, t => t.Source == "PHY" && t.Direction == DriverBase4.TraceDirections.trcOut);
            }
        }
    }
}
