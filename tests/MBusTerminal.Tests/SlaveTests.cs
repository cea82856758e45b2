/*
 * Answers fed master frames through a request handler and checks each frame the driver sends back.
 * The answer frames are then fed into the same run as replies to a real master request, so the
 * slave-side encoder is checked against the master-side decoder for headers, blocks and errors.
 * One handler throws on purpose, and later requests in the same run must still be served.
 */
using System.Linq;
using Ralvenor.Drivers.DriverMBus;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Xunit;

namespace MBusTerminal.Tests
{
    /// <summary>
    /// The driver as a slave: requests are fed in, the MBusRequestHandler answers, and the answer
    /// frame is read from the trace.
    /// </summary>
    public class SlaveTests
    {
        [Fact]
        public void HandlerGetsRequestWithDataAndAnswersWithAckOrAlarm()
        {
            using (StackRun run = new StackRun())
            {
                MBusData reset = null;
                MBusDataSLSEL selection = null;
                run.Driver.MBusRequestHandler += (s, e) =>
                {
                    if (e.Request.Data.Command == MBusCommands.SynchronizeAction)
                    {
                        // a failing subscriber must not stop the driver's message loop
                        throw new System.InvalidOperationException("subscriber fault");
                    }
                    else if (e.Request.Data.Command == MBusCommands.SelectionOfSlaves)
                    {
                        selection = e.Request.Data as MBusDataSLSEL;
                        run.Driver.SendACK();
                    }
                    else if (e.Request.Data.Command == MBusCommands.ApplicationReset)
                    {
                        reset = e.Request.Data;
                        run.Driver.SendACK();
                    }
                    else if (e.Request.Data.Command == MBusCommands.MasterRequestForClass1Data)
                    {
                        run.Driver.ReportAlarm(e.Request.Data.DeviceAddress, 3);
                    }
                };
                // A synchronize to address 5 (checksum 53 + 05 + 5C = B4) makes the handler throw
                // and needs no answer, so the first frame sent is the E5 for the reset that
                // follows.
                run.Feed("68 03 03 68 53 05 5C B4 16");
                run.Feed("68 04 04 68 53 05 50 90 38 16");
                Assert.Equal("E5", run.SentFrame());
                Assert.Equal(5, reset.DeviceAddress);
                // UserData holds only the bytes after the CI field, here the single reset code
                // byte.
                Assert.Equal(new byte[] { 0x90 }, reset.UserData);

                run.Feed("10 5A 05 5F 16");
                // The alarm answer has control 08, CI 71 and alarm byte 03; checksum 08 + 05 + 71
                // + 03 = 81.
                Assert.Equal("68 04 04 68 08 05 71 03 81 16", run.SentFrame());

                run.Feed("68 0B 0B 68 73 FD 52 78 56 34 12 2D 2C 01 07 37 16");
                Assert.Equal("E5", run.SentFrame());
                // This selection frame is the same one DriverTests expects the master to send with
                // a full record.
                Assert.Equal("12345678", selection.IdentificationNumber);
            }
        }

        [Fact]
        public void ResponseUserData2DecodesAtTheMasterToTheSameHeaderAndBlocks()
        {
            using (StackRun run = new StackRun())
            {
                MBusDataRSPUD answer = new MBusDataRSPUD { DeviceAddress = 5 };
                answer.Header = new MBusData_HD
                {
                    IdentificationNumber = "12345678", ManufacturerIdentification = "KAM", Version = 1, DeviceType = "Water",
                    Status = Telegram_DH.DHStates.ErrorPowerLow, Signature = Telegram_DH.Signatures.NoEncryption,
                };
                answer.DataBlocks.Add(DriverTests.Block(Telegram_DIB.DataTypes.Integer32, "19", "1234"));
                answer.DataBlocks.Add(DriverTests.Block(Telegram_DIB.DataTypes.Integer8, "253", "5", "23"));
                run.Driver.MBusRequestHandler += (s, e) => run.Driver.ResponseUserData2(answer);

                foreach (MBusCommands command in new[] { MBusCommands.SlaveVarDataRspH12, MBusCommands.SlaveVarDataRspH4 })
                {
                    answer.Command = command;
                    run.Feed("10 5B 05 60 16");
                    string frame = run.SentFrame();
                    // Length 19 = 25: control, address and CI (3), the 12-byte long header, and
                    // blocks of 6 and 4 bytes; the 4-byte short header gives 11 = 17.
                    Assert.StartsWith(command == MBusCommands.SlaveVarDataRspH12 ? "68 19 19 68 08 05 72" : "68 11 11 68 08 05 7A", frame);

                    string request;
                    // The answer frame just captured is fed back as the slave's reply to this
                    // request.
                    var task = run.Request(d => d.RequestUserData2(5), out request);
                    run.Feed(frame);
                    Assert.True(task.Wait(2000));
                    MBusDataRSPUD data = task.Result.DataRSPUD;
                    Assert.Equal(command, data.Command);
                    Assert.Equal(answer.Header.Status, data.Header.Status);
                    // Only the long header carries identification, manufacturer, version and
                    // medium, so these are checked only for that form.
                    if (command == MBusCommands.SlaveVarDataRspH12)
                    {
                        Assert.Equal(new[] { "12345678", "KAM", "Water" }, new[] { data.Header.IdentificationNumber, data.Header.ManufacturerIdentification, data.Header.DeviceType });
                        Assert.Equal(1, data.Header.Version);
                    }
                    // Blocks are compared as text of type, VIF, extensions and value, so the
                    // extension 23 on the second block must survive the round trip.
                    Assert.Equal(answer.DataBlocks.Select(b => b.DIB.DataType + " " + b.VIB.VIF + " " + string.Join(",", b.VIB.VIFEs) + " " + b.UD_DataValue),
                        data.DataBlocks.Select(b => b.DIB.DataType + " " + b.VIB.VIF + " " + string.Join(",", b.VIB.VIFEs) + " " + b.UD_DataValue));
                    Assert.Contains("<val>1234</val>", DriverMBusXml.RspUdToXml(data));
                }

                // the fixed sample: 32-bit energy 323400 Wh E+3 (VIF 06) from address 1
                run.Driver.ResponseUserData();
                // The value bytes 48 EF 04 00 read low first are 0x04EF48 = 323400.
                Assert.Contains("08 01 72 11 11 11 11 FA 30 00 02 02 00 00 00 04 06 48 EF 04 00", run.SentFrame());
            }
        }

        [Fact]
        public void ReportErrorSendsCI70AndReleasesTheMasterWithAnError()
        {
            using (StackRun run = new StackRun())
            {
                ApplicationErrorCodes code = ApplicationErrorCodes.UnimplementedCIField;
                run.Driver.MBusRequestHandler += (s, e) => run.Driver.ReportError(e.Request.Data.DeviceAddress, code);
                run.Feed("10 5B 05 60 16");
                string frame = run.SentFrame();
                // CI 70 followed by error byte 01; checksum 08 + 05 + 70 + 01 = 7E.
                Assert.Equal("68 04 04 68 08 05 70 01 7E 16", frame);

                string request;
                var task = run.Request(d => d.RequestUserData2(5), out request);
                run.Feed(frame);
                Assert.True(task.Wait(2000));
                Assert.Equal(MBusResponse.ResponseKinds.Error, task.Result.ResponseKind);
                // The master turns a CI 70 reply into an Error response whose exception text
                // contains the error byte.
                Assert.Contains("01", task.Result.DriverException.Message);

                // The handler lambda captures code, so changing it here changes the next answer.
                code = ApplicationErrorCodes.ApplicationToBusyForReadoutRequest;
                run.Feed("10 5B 05 60 16");
                // The error byte grows from 01 to 08, so the checksum rises by 7 to 85.
                Assert.Equal("68 04 04 68 08 05 70 08 85 16", run.SentFrame());
            }
        }
    }
}
