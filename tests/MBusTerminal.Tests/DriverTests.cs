/*
 * Drives the M-Bus master driver through StackRun, which takes byte strings fed back as the
 * slave's replies. Most tests start a call with Request, which hands back the pending response
 * task and the frame sent. They check that frame byte for byte, feed an answer such as the single
 * acknowledgement byte E5 or a long frame, and then wait on the task for the response kind and
 * decoded data. Within one run the driver remembers its frame count bit between requests, so the
 * order of requests in a test decides the control byte of later frames. Other tests cover the port
 * list, the trace filter and the baud rate check made before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.Drivers;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Xunit;

namespace MBusTerminal.Tests
{
    public class DriverTests
    {
        [Fact]
        public void SlaveInitializationSendsSndNkeAndTakesE5AsNormalResponse()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                var task = run.Request(d => d.SlaveInitialization(5), out frame);
                // Short frame: start 10, control 40, address 05, checksum 45 = 40 + 05, stop 16.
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
                // No reply is fed, so the task can finish only through the driver's own timeout,
                // which must come within the 6 s wait.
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
                // The identification bytes 78 56 34 12 are read low byte first as BCD, giving
                // 12345678.
                Assert.Equal("12345678", data.Header.IdentificationNumber);
                Assert.Equal("KAM", data.Header.ManufacturerIdentification);
                Assert.Equal(1, data.Header.Version);
                Assert.Equal("Water", data.Header.DeviceType);
                Assert.Equal(0x55, data.Header.AccessNumber);
                Assert.Equal(3, data.DataBlocks.Count);
                // VIFs come back as decimal text: 0x13 = 19, 0x5B = 91, 0xFD = 253; the FD block's
                // extension 0x17 gives the 23 checked below.
                Assert.Equal(new[] { "19", "91", "253" }, data.DataBlocks.Select(b => b.VIB.VIF));
                // Values are read low byte first: D2 04 00 00 is 0x04D2 = 1234, 15 00 is 0x15 =
                // 21, and the single byte 05 is 5.
                Assert.Equal(new[] { "1234", "21", "5" }, data.DataBlocks.Select(b => b.UD_DataValue));
                Assert.Equal("23", data.DataBlocks[2].VIB.VIFEs.Single());
            }
        }

        [Fact]
        public void PortListWithoutD2XXLibraryHoldsOnlyComPorts()
        {
            // the D2XX library loads through kernel32, which is not there: no FTDI entry, no throw
            Assert.False(DriverFTD2XXDynWrapper.TryLoadLibrary());
            // Rebuilding the list must still succeed, and every entry carries the C. prefix that
            // marks a COM port.
            DriverSerialIOCDyn.ReloadDeviceInfoList();
            Assert.All(DriverSerialIOCDyn.DeviceInfoList, d => Assert.StartsWith("C.", d.SerialNumberWithPrefix));
        }

        [Fact]
        public void TraceReachesQueueOnlyBelowDriverTraceLevel()
        {
            using (StackRun run = new StackRun())
            {
                // DriverTraceLevel is static, so this level applies to the driver from here on,
                // not only to this run.
                DriverBase4.DriverTraceLevel = 3;
                run.Driver.SlaveSynchronization(1);
                // The pause gives the driver time to trace before the static queue is drained.
                System.Threading.Thread.Sleep(500);
                var traced = new System.Collections.Generic.List<DriverBase4.TraceData>();
                DriverBase4.TraceData data;
                while (DriverBase4.TraceQueue.TryTake(out data)) traced.Add(data);
                // the command is traced at level 1, the frame at level 3
                Assert.Contains(traced, t => t.Source == "DRV" && t.Message == "SynchronizeAction");
                // The outgoing PHY frame is traced at level 3, which is not below the set level,
                // so it never reaches the queue.
                Assert.DoesNotContain(traced, t => t.Source == "PHY" && t.Direction == DriverBase4.TraceDirections.trcOut);
            }
        }

        [Fact]
        public void SlaveSelectionSendsCI52WithoutDataWithRecordAndWithFabricationNumber()
        {
            using (StackRun run = new StackRun())
            {
                var selections = new[]
                {
                    new MBusDataSLSEL(),
                    new MBusDataSLSEL { IdentificationNumber = "12345678", ManufacturerIdentification = "KAM", Generation = 1, Device = "Water" },
                    new MBusDataSLSEL { IdentificationNumber = "12345678", ManufacturerIdentification = "KAM", Generation = 1, Device = "Water", FabricationNumber = "00000042" },
                };
                // the FCB alternates after each acknowledged SND_UD to 253
                var expected = new[]
                {
                    "68 03 03 68 53 FD 52 A2 16",
                    "68 0B 0B 68 73 FD 52 78 56 34 12 2D 2C 01 07 37 16",
                    "68 11 11 68 53 FD 52 78 56 34 12 2D 2C 01 07 0C 78 42 00 00 00 DD 16",
                };
                // Length 03 counts control, address and CI; 0B adds 8 bytes of identification,
                // manufacturer, version and medium; 11 (17) adds the 6 bytes 0C 78 42 00 00 00 for
                // the fabrication number. Controls 53, 73, 53 differ in bit 0x20, and the first
                // checksum is 53 + FD + 52 = 0x1A2, low byte A2.
                for (int i = 0; i < selections.Length; i++)
                {
                    string frame;
                    var task = run.Request(d => d.SlaveSelection(selections[i]), out frame);
                    Assert.Equal(expected[i], frame);
                    run.Feed("E5");
                    Assert.True(task.Wait(2000));
                    Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
                }
            }
        }

        [Fact]
        public void SlaveSynchronizationSendsCI5CAndAwaitsNoAnswer()
        {
            using (StackRun run = new StackRun())
            {
                run.Driver.SlaveSynchronization(1);
                // Synchronization waits for no reply, so no task is used and the frame is taken
                // straight from the run; checksum B0 = 53 + 01 + 5C.
                Assert.Equal("68 03 03 68 53 01 5C B0 16", run.SentFrame());
            }
        }

        [Fact]
        public void ApplicationResetSendsCI50WithItsCode()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                var task = run.Request(d => d.ApplicationReset(5, ApplicationResetCodes.Testing), out frame);
                // The reset code is the one user data byte after CI 50; checksum 53 + 05 + 50 + 90
                // = 0x138, low byte 38.
                Assert.Equal("68 04 04 68 53 05 50 90 38 16", frame);
                run.Feed("E5");
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
            }
        }

        [Fact]
        public void SetBaudrateSendsItsCommandAndRefusesOtherRatesBeforeSending()
        {
            using (StackRun run = new StackRun())
            {
                // The rate is checked before any frame is built, and the message lists the eight
                // accepted rates.
                var ex = Assert.Throws<ArgumentOutOfRangeException>(() => run.Driver.SetBaudrate(5, 1000));
                Assert.Contains("300,600,1200,2400,4800,9600,19200,38400", ex.Message);
                // the refused rate sent nothing: the next frame out is the 2400 command (CI BB)
                string frame;
                var task = run.Request(d => d.SetBaudrate(5, 2400), out frame);
                // Checksum 53 + 05 + BB = 0x113, keeping the low byte 13.
                Assert.Equal("68 03 03 68 53 05 BB 13 16", frame);
                run.Feed("E5");
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
            }
        }

        [Fact]
        public void RequestUserData1AlternatesFcbAndTakesAlarmOrE5()
        {
            using (StackRun run = new StackRun())
            {
                string frame;
                // SND_NKE clears the frame count bit, so the next REQ_UD1 goes out with it set as
                // 7A and the one after with it cleared as 5A.
                var init = run.Request(d => d.SlaveInitialization(5), out frame);
                run.Feed("E5");
                Assert.True(init.Wait(2000));
                var task = run.Request(d => d.RequestUserData1(5), out frame);
                Assert.Equal("10 7A 05 7F 16", frame);
                // CI 71 is an alarm answer, and its one data byte 03 becomes Alarm.
                run.Feed(StackRun.LongFrame("08 05 71 03"));
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
                Assert.Equal(3, task.Result.Alarm);

                task = run.Request(d => d.RequestUserData1(5), out frame);
                Assert.Equal("10 5A 05 5F 16", frame);
                run.Feed("E5");
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
                // An E5 acknowledgement carries no alarm byte, so Alarm reads 0.
                Assert.Equal(0, task.Result.Alarm);
            }
        }

        [Fact]
        public void RequestUserData2TakesShortHeaderNoHeaderFillerAndManufacturerPart()
        {
            using (StackRun run = new StackRun())
            {
                int slaveRequests = 0;
                // Counts calls into the slave-side handler; replies received by the master must
                // never raise it.
                run.Driver.MBusRequestHandler += (s, e) => slaveRequests++;
                string frame;
                var task = run.Request(d => d.RequestUserData2(5), out frame);
                // CI 7A: access 0x55, status 0, no signature; volume 1234, idle filler, DIF 1F with 01 02
                run.Feed(StackRun.LongFrame("08 05 7A 55 00 00 00 04 13 D2 04 00 00 2F 2F 1F 01 02"));
                Assert.True(task.Wait(2000));
                MBusDataRSPUD data = task.Result.DataRSPUD;
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
                Assert.Equal(0x55, data.Header.AccessNumber);
                // The idle filler 2F 2F yields no block; DIF 1F marks more manufacturer data, and
                // its trailing bytes 01 02 come back reversed as 0201.
                Assert.Equal(new[] { "1234", "0201" }, data.DataBlocks.Select(b => b.UD_DataValue));
                Assert.Equal("19", data.DataBlocks[0].VIB.VIF);
                Assert.Equal(Telegram_DIB.DataTypes.MoreManufacturerSpecificData, data.DataBlocks[1].DIB.DataType);

                // CI 78: no header, one 16-bit BCD flow temperature
                task = run.Request(d => d.RequestUserData2(5), out frame);
                // The previous REQ_UD2 went out as 5B, so this one has bit 0x20 set as 7B;
                // checksum 7B + 05 = 80.
                Assert.Equal("10 7B 05 80 16", frame);
                // DIF 0A is a 4-digit BCD value; the bytes 21 00 read low first give 0021, shown
                // as 21.
                run.Feed(StackRun.LongFrame("08 05 78 0A 5B 21 00"));
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusCommands.SlaveVarDataRspH0, task.Result.DataRSPUD.Command);
                Assert.Equal("21", task.Result.DataRSPUD.DataBlocks.Single().UD_DataValue);
                Assert.Equal(0, slaveRequests);
            }
        }

        [Fact]
        public void MasterSendToSlaveSendsCI51WithDataBlocks()
        {
            using (StackRun run = new StackRun())
            {
                MBusDataRSPUD data = new MBusDataRSPUD { Command = MBusCommands.MasterDataSend, DeviceAddress = 5 };
                // Integer32 encodes as DIF 04 and BCD4 as DIF 0A; the VIF texts 19 and 91 become
                // the bytes 13 and 5B.
                data.DataBlocks.Add(Block(Telegram_DIB.DataTypes.Integer32, "19", "1234"));
                data.DataBlocks.Add(Block(Telegram_DIB.DataTypes.BCD4, "91", "21"));
                string frame;
                var task = run.Request(d => d.MasterSendToSlave(data), out frame);
                // Length 0D = 13: control, address and CI 51 make three bytes, plus six and four
                // bytes for the two blocks.
                Assert.Equal("68 0D 0D 68 53 05 51 04 13 D2 04 00 00 0A 5B 21 00 1C 16", frame);
                run.Feed("E5");
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.NormalResponse, task.Result.ResponseKind);
            }
        }

        /// <summary>
        /// Builds a value block from only its data type, VIF text, value and optional extensions;
        /// SlaveTests reuses it for its answers.
        /// </summary>
        internal static MBusData_VDB Block(Telegram_DIB.DataTypes type, string vif, string value, params string[] vifes)
        {
            return new MBusData_VDB
            {
                DIB = new MBusData_DIB { DataType = type },
                VIB = new MBusData_VIB { VIF = vif, VIFEs = vifes },
                UD_DataValue = value,
            };
        }
    }
}
