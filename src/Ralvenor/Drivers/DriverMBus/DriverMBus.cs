/*
 * Drives an M-Bus protocol stack both as master and as slave. Outgoing telegrams are wrapped in
 * Outgoing layer messages and handed to the stack's top layer, and replies come back through a
 * callback registered on that layer. Incoming replies are queued and handled on a dedicated
 * message thread, which fills and signals one of four shared response objects; layer timeouts,
 * errors and warnings are applied to all four at once on the caller's thread. Master requests
 * clear their response object, send, then block in WaitForDone until a signal arrives. InitStack
 * must run before Open or any send, and again after Reset, because Reset removes the stack and
 * stops the message thread.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Protocol.Layer;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;

namespace Ralvenor.Drivers.DriverMBus
{
    public class DriverMBus : DriverBase4, IMbusDriver
    {
        // Addressing
        public const byte ADDR_SECONDARY = 253;
        public const byte ADDR_BROADCAST_TEST = 254;
        public const byte ADDR_BROADCAST = 255;

        private const string layerName = "DRV";

        /// <summary>
        /// Holds the text of the last exception caught in messageLoop; the loop sets it back to
        /// empty when the thread is aborted.
        /// </summary>
        private string exceptionMessage = "";

        private ProtocolStack stack;
        private ProtocolLayerMessageQueue messageQueue;

        private Thread messageThread;
        /// <summary>
        /// Loop condition for messageLoop: Start sets it to true, and the abort handler inside the
        /// loop sets it to false.
        /// </summary>
        private bool runMessageLoop = false;

        // responses
        private MBusResponse_RSPUD driverResponseRSPUD;
        /// <summary>
        /// Each reply kind has exactly one response object, created once and reused. Every request
        /// of a kind clears and returns the same instance, so a caller has to read its values
        /// before sending the next request of that kind, or they are overwritten.
        /// </summary>
        private MBusResponse_ACK driverResponseACK;
        private MBusResponse_ALARM driverResponseALARM;
        private MBusResponse_ERROR driverResponseERROR;

        // provide IsOpen information through driver layer because we loose SerialPort 
        // when we call Reset
        // no reset should be implemented in bottom layer
        public bool IsOpen { get; set; }

        /// <summary>
        /// Raised on the message thread for each incoming telegram that is not one of the
        /// recognised slave replies, such as requests from another master.
        /// </summary>
        public event MBusRequestDelegate MBusRequestHandler;

        /// <summary>
        /// The response objects are created here rather than in InitStack, so they outlive Reset,
        /// and the same instances are returned across stack rebuilds.
        /// </summary>
        public DriverMBus() : base()
        {
            IsOpen = false;

            driverResponseRSPUD = new MBusResponse_RSPUD();
            driverResponseACK = new MBusResponse_ACK();
            driverResponseALARM = new MBusResponse_ALARM();
            driverResponseERROR = new MBusResponse_ERROR();
        }

        //
        // Stack
        //
        public void InitStack(ProtocolStack.StackTypes stackType)
        {
            try
            {
                // Trace level 1 marks lifecycle steps. Level 0 is used for errors and level 3 for
                // more detailed traffic.
                traceMessageLevel(1, layerName, "Initializing...", TraceDirections.trcInOut);

                // The queue and thread have to exist before Start runs, because Start uses
                // messageThread. A Thread can be started only once, so after Reset calls Stop,
                // InitStack must run again to get a fresh thread. A thread left by an earlier
                // InitStack is stopped first, or it would block on its old queue for good.
                if (messageThread != null)
                {
                    Stop();
                }
                messageQueue = new ProtocolLayerMessageQueue();
                messageThread = new Thread(messageLoop);

                Start();

                // The stack is built only after the message thread is running, so an Incoming
                // message delivered during or right after registration already has a consumer for
                // the queue.
                stack = new ProtocolStack();
                stack.CreateStack(stackType);

                ((stack.TopLayer as IMBusUserApplication)).RegisterUserApplication(userApplicationMessageHandler);

                // Sets the ReceiveTimeout parameter on the stack. When it expires, a layer reports
                // an InternalUp Timeout message, and that message is what releases a blocked
                // request.
                stack.SetLayerParameter(ProtocolLayer.Parameters.ReceiveTimeout, 3000);

                traceMessageLevel(1, layerName, "Init successfully done", TraceDirections.trcInOut);



            }
            catch (Exception ex)
            {
                // The failure is traced at level 0 and rethrown. By this point the message thread
                // may already be running on the new queue.
                traceMessageLevel(0, layerName, "Init done with error (" + ex.Message + ")", TraceDirections.trcInOut);
                throw;
            }

        }

        public ProtocolStack Stack
        {
            get
            {
                return stack;
            }

            private set
            {
                stack = value;
            }
        }

        /// <summary>
        /// Can be called only once per thread object, so it is only reached through InitStack,
        /// right after a new thread has been created.
        /// </summary>
        public void Start()
        {
            runMessageLoop = true;
            messageThread.Start();
        }

        /// <summary>
        /// Abort raises ThreadAbortException inside messageLoop, whose handler ends the loop. Join
        /// then waits at most 2000 ms for the thread to finish, so Stop returns even if the thread
        /// is slow to exit.
        /// </summary>
        public void Stop()
        {
            messageThread.Abort();
            messageThread.Join(2000);
        }

        //
        // Event handling
        //
        private void userApplicationMessageHandler(ProtocolLayerMessage message, object obj)
        {
            if (message.MessageType == ProtocolLayerMessage.MessageTypes.Incoming)
            {
                // eventhandling in extra task
                messageQueue.Enqueue(message);
            }
            else if (message.MessageType == ProtocolLayerMessage.MessageTypes.InternalUp)
            {
                // error message from an layer
                string msg = message.MessageInfo;
                traceMessageLevel(3, layerName, msg, TraceDirections.trcIn);

                // Because the driver cannot tell which request the report belongs to, the kind is
                // written to all four responses. The one actually being waited on then sees
                // Timeout, Error or Warning.
                if (message.MessageKind == ProtocolLayerMessage.MessageKinds.Timeout)
                {
                    // hm, we have sent a telegram and get a timeout
                    setAllResponseKind(MBusResponse.ResponseKinds.Timeout);

                }
                else if (message.MessageKind == ProtocolLayerMessage.MessageKinds.Error)
                {
                    // shoild not occur, but inform user that something is completly wrong
                    setAllResponseKind(MBusResponse.ResponseKinds.Error);

                    // The exception is attached only when the report carries LayerData. Otherwise
                    // DriverException keeps whatever value Clear left in it.
                    if (message.LayerData != null)
                    {
                        setAllResponseDriverException(message.LayerData.DriverException);
                    }
                }
                // This is a separate if rather than else-if. That makes no difference, because a
                // message has only one MessageKind.
                if (message.MessageKind == ProtocolLayerMessage.MessageKinds.Warning)
                {
                    // successful response, some warnings occured
                    setAllResponseKind(MBusResponse.ResponseKinds.Warning);
                }

                // unblock waiting functions
                signalAllResponsesDone();
            }
        }

        /// <summary>
        /// Overwrites ResponseKind on all four shared responses, including those no caller is
        /// currently waiting on.
        /// </summary>
        private void setAllResponseKind(MBusResponse.ResponseKinds kind)
        {
            driverResponseACK.ResponseKind = kind;
            driverResponseRSPUD.ResponseKind = kind;
            driverResponseALARM.ResponseKind = kind;
            driverResponseERROR.ResponseKind = kind;
        }

        private void setAllResponseDriverException(Exception ex)
        {
            driverResponseACK.DriverException = ex;
            driverResponseRSPUD.DriverException = ex;
            driverResponseALARM.DriverException = ex;
            driverResponseERROR.DriverException = ex;
        }

        private void signalAllResponsesDone()
        {
            driverResponseACK.SignalDone();
            driverResponseRSPUD.SignalDone();
            driverResponseALARM.SignalDone();
            driverResponseERROR.SignalDone();
        }

        /// <summary>
        /// Body of messageThread. DequeueWait blocks until userApplicationMessageHandler enqueues a
        /// message, so messages are processed one at a time, in arrival order.
        /// </summary>
        private void messageLoop()
        {
            traceMessageLevel(3, layerName, "Drivers message loop running", TraceDirections.trcInOut);

            ProtocolLayerMessage message = null;

            while (runMessageLoop)
            {
                try
                {
                    message = messageQueue.DequeueWait();

                    processIncomingMessage(message);
                }
                catch (ThreadAbortException)
                {
                    // reaching here when closing the application, no error
                    runMessageLoop = false;
                    // Under the .NET Framework, ThreadAbortException is raised again at the end of
                    // this catch. Setting runMessageLoop to false makes sure the loop also ends by
                    // its own condition.
                    exceptionMessage = "";
                }
                catch (Exception ex)
                {
                    // the failed message is dropped, the loop goes on with the next one
                    exceptionMessage = ex.Message;
                    traceMessageLevel(0, layerName, "Error: " + exceptionMessage, TraceDirections.trcInOut);
                }
            }
        }

        /// <summary>
        /// Runs only on the message thread. It picks the response object by the telegram's command
        /// and sets its kind before signalling, so the released caller reads the final values.
        /// </summary>
        private void processIncomingMessage(ProtocolLayerMessage message)
        {
            // parameter is MBusData
            MBusData mbusDatagram = message.LayerData as MBusData;

            // If LayerData is not an MBusData, mbusDatagram is null and this line throws.
            // messageLoop catches that exception and the message is dropped without signalling any
            // response.
            traceMessageLevel(1, layerName, mbusDatagram.Command.ToString(), TraceDirections.trcIn);

            // switch command
            if (mbusDatagram.Command == MBusCommands.SlaveVarDataRspH12 || mbusDatagram.Command == MBusCommands.SlaveVarDataRspH4 || mbusDatagram.Command == MBusCommands.SlaveVarDataRspH0)
            {
                driverResponseRSPUD.ResponseKind = Models.MBus.MBusResponse.ResponseKinds.NormalResponse;

                driverResponseRSPUD.DataRSPUD = message.LayerData as MBusDataRSPUD;

                driverResponseRSPUD.SignalDone();
            }
            else if (mbusDatagram.Command == MBusCommands.SlaveReportAlarms)
            {
                driverResponseALARM.ResponseKind = Models.MBus.MBusResponse.ResponseKinds.NormalResponse;

                // Only the first user-data byte is kept as the alarm. With empty user data, Alarm
                // keeps the value left by Clear, but the response is still signalled as
                // NormalResponse.
                if (mbusDatagram.UserData.Length > 0)
                {
                    driverResponseALARM.Alarm = mbusDatagram.UserData[0];
                }

                driverResponseALARM.SignalDone();
            }
            else if (mbusDatagram.Command == MBusCommands.SlaveACKTransmission)
            {
                // Both responses are updated and signalled under the shared SignalLock, so other
                // code using that lock sees the ACK and ALARM changes as one step. A single E5 can
                // therefore complete either an ACK wait or a REQ_UD1 wait.
                lock (MBusResponse.SignalLock)
                {
                    driverResponseACK.ResponseKind = Models.MBus.MBusResponse.ResponseKinds.NormalResponse;
                    // E5 is also the answer to REQ_UD1 of a slave that has no alarm
                    driverResponseALARM.ResponseKind = Models.MBus.MBusResponse.ResponseKinds.NormalResponse;

                    driverResponseACK.SignalDone();
                    driverResponseALARM.SignalDone();
                }
            }
            else if (mbusDatagram.Command == MBusCommands.SlaveReportErrors)
            {
                // an error report answers whichever request is waiting
                lock (MBusResponse.SignalLock)
                {
                    // The raw report bytes are kept only on the ERROR response. Every response
                    // gets the Error kind and an exception whose text shows the bytes in hex: for
                    // example, a single byte 2 gives the text "Slave error report: 02".
                    driverResponseERROR.Bytes = mbusDatagram.UserData;
                    setAllResponseKind(MBusResponse.ResponseKinds.Error);
                    setAllResponseDriverException(new ApplicationException("Slave error report: " + BitConverter.ToString(mbusDatagram.UserData)));
                    signalAllResponsesDone();
                }
            }
            else
            {
                // unknown or request from other master to drivers to slaves
                mbusRequestHandler(mbusDatagram);
            }
        }

        private void mbusRequestHandler(MBusData data)
        {
            MBusRequest mbusRequest = new MBusRequest(data);

            // With no subscribers, the telegram is wrapped and then discarded.
            if (MBusRequestHandler != null)
            {
                MBusRequestHandler(this, new MBusRequestEventArgs(mbusRequest));
            }
        }

        //
        // interface to serial port
        //
        public void Open(string port, int baudRate, string parity, bool echo)
        {
            // The parity string is parsed ignoring case, so "none" gives Parity.None. Any name
            // that does not parse, such as "xyz" or an empty string, falls back to Parity.Even.
            Parity paritySpecial;

            if (!Enum.TryParse<Parity>(parity, true, out paritySpecial))
            {
                paritySpecial = Parity.Even;
            }

            // Uses stack, so InitStack must have run first. The port is closed before it is
            // initialised, which lets Open be called again with new settings.
            IMBusSerialPort spi = stack.BottomLayer as IMBusSerialPort;

            if (spi != null)
            {
                spi.CloseSerialPort();
            }

            spi.InitSerialPort(port, baudRate, paritySpecial, echo);
            spi.OpenSerialPort();

            // provide IsOpen information through driver layer because we loose SerialPort 
            // when we call Reset
            // for sake of simplicity, no reset should be implemented in bottom layer
            IsOpen = spi.IsSerialPortOpen;
        }

        /// <summary>
        /// IsOpen is set to false even when the bottom layer is not a serial port.
        /// </summary>
        public void Close()
        {
            IMBusSerialPort spi = stack.BottomLayer as IMBusSerialPort;

            if (spi != null)
            {
                spi.CloseSerialPort();
            }

            IsOpen = false;
        }

        /// <summary>
        /// Returns null when the bottom layer does not implement IMBusSerialPort, and throws when
        /// no stack has been created yet.
        /// </summary>
        public IMBusSerialPort SerialPort
        {
            get
            {
                return stack.BottomLayer as IMBusSerialPort;
            }
        }

        /// <summary>
        /// The port is closed before the stack is removed, and the message thread is stopped last.
        /// When no stack exists, only IsOpen is reset. In both cases, InitStack must run again
        /// before any further use.
        /// </summary>
        public void Reset()
        {
            if (stack != null)
            {
                IMBusSerialPort spi = stack.BottomLayer as IMBusSerialPort;

                if (spi != null)
                {
                    spi.CloseSerialPort();
                }

                stack.RemoveStack();

                Stop();
            }

            IsOpen = false;
        }

        //
        // functions to write / read information
        //
        public void SendACK()
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.SlaveACKTransmission;

            message.LayerData = tel;

            traceMessageLevel(3, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }


        /// <summary>
        /// The response is cleared and given its address before the telegram is sent, so a reply
        /// that arrives quickly is not wiped by Clear. The same order is used by every blocking
        /// request below.
        /// </summary>
        public MBusResponse_ACK SlaveInitialization(int address)
        {
            driverResponseACK.Clear();
            driverResponseACK.DeviceAddress = address;
            slaveInitialization(address);
            // Returns only after SignalDone, which comes either from an ACK handled on the message
            // thread or from an InternalUp report after the receive timeout.
            driverResponseACK.WaitForDone(-1);

            return driverResponseACK;
        }

        private void slaveInitialization(int address)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.MasterSlaveInitialization;
            // The int address is cast to byte. In an unchecked context only the low eight bits are
            // kept, so 300 becomes 44 and 256 becomes 0. The same cast is used in every sender
            // below.
            tel.DeviceAddress = (byte)address;

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Sent without clearing or waiting on any response, so the call returns as soon as the
        /// stack has accepted the message.
        /// </summary>
        public void SlaveSynchronization(int address)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.SynchronizeAction;
            tel.DeviceAddress = (byte)address;

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// On success, ResponseKind is NormalResponse and DataRSPUD holds the reply. After a
        /// timeout, ResponseKind is Timeout and DataRSPUD keeps the value left by Clear.
        /// </summary>
        public MBusResponse_RSPUD RequestUserData2(int address)
        {
            driverResponseRSPUD.Clear();
            driverResponseRSPUD.DeviceAddress = address;
            REQUD2(address);
            driverResponseRSPUD.WaitForDone(-1);

            return driverResponseRSPUD;
        }

        private void REQUD2(int address)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.MasterRequestForClass2Data;
            tel.DeviceAddress = (byte)address;

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Completes on either a SlaveReportAlarms reply, which sets Alarm, or an ACK, which leaves
        /// Alarm as cleared. The caller distinguishes the two only through the Alarm value.
        /// </summary>
        public MBusResponse_ALARM RequestUserData1(int address)
        {
            driverResponseALARM.Clear();
            driverResponseALARM.DeviceAddress = address;
            REQUD1(address);
            driverResponseALARM.WaitForDone(-1);

            return driverResponseALARM;
        }

        private void REQUD1(int address)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.MasterRequestForClass1Data;
            tel.DeviceAddress = (byte)address;

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Waits on the ACK response, so a slave error report also completes this call, through the
        /// all-responses error path.
        /// </summary>
        public MBusResponse_ACK ApplicationReset(int address, ApplicationResetCodes resetCode)
        {
            driverResponseACK.Clear();
            driverResponseACK.DeviceAddress = address;
            applicationReset(address, resetCode);
            driverResponseACK.WaitForDone(-1);

            return driverResponseACK;
        }

        private void applicationReset(int address, ApplicationResetCodes resetCode)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.ApplicationReset;
            tel.DeviceAddress = (byte)address;

            tel.UserData = new byte[1];
            // The enum value is cast to byte and sent as the single user-data byte.
            tel.UserData[0] = (byte)resetCode;

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Only the slave is told to switch rates here. The local serial port keeps its current
        /// rate, and reopening it through Open at the new rate is left to the caller.
        /// </summary>
        public MBusResponse_ACK SetBaudrate(int address, int baudrate)
        {
            driverResponseACK.Clear();
            driverResponseACK.DeviceAddress = address;
            switchBaudrate(address, baudrate);
            driverResponseACK.WaitForDone(-1);

            return driverResponseACK;
        }

        private void switchBaudrate(int address, int baudrate)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();
            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.DeviceAddress = (byte)address;

            // Only these eight rates map to a set-baud command. Any other value throws before
            // anything is sent, and in SetBaudrate the throw happens before the wait, so no wait
            // hangs.
            if (baudrate == 300)
            {
                tel.Command = MBusCommands.SetBaud300;
            }
            else if (baudrate == 600)
            {
                tel.Command = MBusCommands.SetBaud600;
            }
            else if (baudrate == 1200)
            {
                tel.Command = MBusCommands.SetBaud1200;
            }
            else if (baudrate == 2400)
            {
                tel.Command = MBusCommands.SetBaud2400;
            }
            else if (baudrate == 4800)
            {
                tel.Command = MBusCommands.SetBaud4800;
            }
            else if (baudrate == 9600)
            {
                tel.Command = MBusCommands.SetBaud9600;
            }
            else if (baudrate == 19200)
            {
                tel.Command = MBusCommands.SetBaud19200;
            }
            else if (baudrate == 38400)
            {
                tel.Command = MBusCommands.SetBaud38400;
            }
            else
            {
                throw new ArgumentOutOfRangeException("baudrate", baudrate, "valid values are: 300,600,1200,2400,4800,9600,19200,38400");
            }

            message.LayerData = tel;

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// The caller's selection object is itself sent as the layer data, and the response address
        /// is taken from it.
        /// </summary>
        public MBusResponse_ACK SlaveSelection(MBusDataSLSEL mbusSlaveSelection)
        {
            driverResponseACK.Clear();
            driverResponseACK.DeviceAddress = mbusSlaveSelection.DeviceAddress;
            SNDUD_SS(mbusSlaveSelection);
            driverResponseACK.WaitForDone(-1);

            return driverResponseACK;
        }

        private void SNDUD_SS(MBusDataSLSEL mbusSlaveSelection)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            message.LayerData = mbusSlaveSelection;

            traceMessageLevel(1, layerName, mbusSlaveSelection.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Sends the caller's RSPUD object as it is and blocks until that response is acknowledged,
        /// times out, or meets an error.
        /// </summary>
        public MBusResponse_ACK MasterSendToSlave(MBusDataRSPUD mbusRSPUD)
        {
            driverResponseACK.Clear();
            driverResponseACK.DeviceAddress = mbusRSPUD.DeviceAddress;
            SNDUD(mbusRSPUD);
            driverResponseACK.WaitForDone(-1);

            return driverResponseACK;
        }

        private void SNDUD(MBusDataRSPUD mbusRSPUD)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            message.LayerData = mbusRSPUD;

            traceMessageLevel(1, layerName, mbusRSPUD.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Sends an error report as a slave, with the error code as the single user-data byte.
        /// </summary>
        public void ReportError(int address, ApplicationErrorCodes errorCode)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            // The error code is cast to byte and sent as the only user-data byte. A master running
            // this driver handles that telegram in the SlaveReportErrors branch of
            // processIncomingMessage.
            MBusData tel = new MBusData();

            tel.Command = MBusCommands.SlaveReportErrors;
            tel.DeviceAddress = (byte)address;

            tel.UserData = new byte[1];

            traceMessageLevel(1, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            tel.UserData[0] = (byte)errorCode;

            message.LayerData = tel;

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Sends as a slave and does not wait. The alarm code is sent unchanged as the single
        /// user-data byte.
        /// </summary>
        public void ReportAlarm(int address, byte alarmCode)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusData tel = new MBusData();

            tel.Command = MBusCommands.SlaveReportAlarms;
            tel.DeviceAddress = (byte)address;

            tel.UserData = new byte[1];

            traceMessageLevel(3, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            tel.UserData[0] = alarmCode;

            message.LayerData = tel;

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Sends the caller's prepared reply as a slave, without waiting and without changing its
        /// command or address.
        /// </summary>
        public void ResponseUserData2(MBusDataRSPUD mbusRSPUD)
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            message.LayerData = mbusRSPUD;

            traceMessageLevel(1, layerName, mbusRSPUD.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        /// <summary>
        /// Builds a fixed reply to device address 1 from hard-coded header values and sends it.
        /// Each call produces the same telegram.
        /// </summary>
        public void ResponseUserData()
        {
            ProtocolLayerMessage message = new ProtocolLayerMessage();

            message.MessageType = ProtocolLayerMessage.MessageTypes.Outgoing;

            MBusDataRSPUD tel = new MBusDataRSPUD();

            tel.Command = MBusCommands.SlaveVarDataRspH12;
            tel.DeviceAddress = 0x01;

            tel.Header = new MBusData_HD();

            tel.Header.IdentificationNumber = "11111111";
            tel.Header.ManufacturerIdentification = "LGZ";
            tel.Header.DeviceType = "Electricity";
            tel.Header.Version = 0;
            tel.Header.Status = Models.Telegrams.Telegram_DH.DHStates.StatusNoError;
            tel.Header.Signature = Models.Telegrams.Telegram_DH.Signatures.NoEncryption;

            // Adds four Integer32 instantaneous-value blocks that differ only in tariff (0 to 3)
            // and data value. All of them use storage number 0 and the same VIF.
            tel.DataBlocks = new List<MBusData_VDB>();

            MBusData_VDB block = new MBusData_VDB();
            block.DIB = new MBusData_DIB();
            block.DIB.DataType = Models.Telegrams.Telegram_DIB.DataTypes.Integer32;
            block.DIB.DeviceUnit = 0;
            block.DIB.Tariff = 0;
            block.DIB.FunctionFieldType = Models.Telegrams.Telegram_DIB.FunctionFieldTypes.InstantaneousValue;
            block.DIB.StorageNumber = 0;

            block.VIB = new MBusData_VIB();
            block.VIB.VIF = "6"; // Energy_Wh_E+3
            block.UD_DataValue = "323400";
            tel.DataBlocks.Add(block);

            block = new MBusData_VDB();
            block.DIB = new MBusData_DIB();
            block.DIB.DataType = Models.Telegrams.Telegram_DIB.DataTypes.Integer32;
            block.DIB.DeviceUnit = 0;
            block.DIB.Tariff = 1;
            block.DIB.FunctionFieldType = Models.Telegrams.Telegram_DIB.FunctionFieldTypes.InstantaneousValue;
            block.DIB.StorageNumber = 0;

            block.VIB = new MBusData_VIB();
            block.VIB.VIF = "6"; // Energy_Wh_E+3
            block.UD_DataValue = "1992233";
            tel.DataBlocks.Add(block);

            block = new MBusData_VDB();
            block.DIB = new MBusData_DIB();
            block.DIB.DataType = Models.Telegrams.Telegram_DIB.DataTypes.Integer32;
            block.DIB.DeviceUnit = 0;
            block.DIB.Tariff = 2;
            block.DIB.FunctionFieldType = Models.Telegrams.Telegram_DIB.FunctionFieldTypes.InstantaneousValue;
            block.DIB.StorageNumber = 0;

            block.VIB = new MBusData_VIB();
            block.VIB.VIF = "6"; // Energy_Wh_E+3
            block.UD_DataValue = "2922233";
            tel.DataBlocks.Add(block);

            block = new MBusData_VDB();
            block.DIB = new MBusData_DIB();
            block.DIB.DataType = Models.Telegrams.Telegram_DIB.DataTypes.Integer32;
            block.DIB.DeviceUnit = 0;
            block.DIB.Tariff = 3;
            block.DIB.FunctionFieldType = Models.Telegrams.Telegram_DIB.FunctionFieldTypes.InstantaneousValue;
            block.DIB.StorageNumber = 0;

            block.VIB = new MBusData_VIB();
            block.VIB.VIF = "6"; // Energy_Wh_E+3
            block.UD_DataValue = "22233";
            tel.DataBlocks.Add(block);
            
            message.LayerData = tel;

            // Traced at level 3, like the other slave-side replies.
            traceMessageLevel(3, layerName, tel.Command.ToString(), TraceDirections.trcOut);

            stack.TopLayer.ReceiveMessage(message);
        }

        public string Receive()
        {
            return "";
        }

        public void Test()
        {
        }
    }
}
