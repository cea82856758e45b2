using System;
using System.Text;
using System.IO;
using System.Data;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.Layer;
using static Ralvenor.Drivers.DriverMBus.Models.Layer.CFieldControl;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Converter;
using Ralvenor.Drivers.DriverMBus.Interfaces;




namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std
{
	/// <summary>
	/// M-Bus protocol layer APP. Needed to intrerpret the manufacturer specific data and 
	/// fill in the both application data structures M-Bus header and M-Bus data.
	/// </summary>
    public class ProtocolLayerStdAPP : ProtocolLayer, IMBusUserApplication
    {
        #region  Variables
        /// <summary>
        /// Access number written into each generated 12-byte header. It is post-incremented per
        /// header, so the first header carries 0, and as a byte it wraps from 255 back to 0.
        /// </summary>
        private byte dh_accessNumber = 0;

        /// <summary>
        /// Receivers of everything this layer passes upward: incoming data, warnings and errors.
        /// </summary>
        private event MBusRegisterUserApplicationDelegate userApplication;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Public class constructor.
        /// </summary>
        /// <param name="name"></param>
        public ProtocolLayerStdAPP(string name)
            : base(name)
		{

		}
		#endregion

        #region Public Methods
        /// <summary>
        /// This function is used to register the user application. This registration is needed
        /// to receive data on the user application.
        /// </summary>
        /// <param name="userApplicationDelegate">The receive handler.</param>
        public void RegisterUserApplication(MBusRegisterUserApplicationDelegate userApplicationDelegate)
        {
            // Handlers are added and never removed. Registering the same delegate twice makes it
            // run twice for every message.
            userApplication += userApplicationDelegate;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// This function is used to handle the incoming message. Thus function is called by
        /// the ReceiveMessage function. This function is an override of the virtual function
        /// defined in the protocol layer class.
        /// </summary>
        /// <param name="message">The message received from the node.</param>
        protected override void processMessage(ProtocolLayerMessage message)
        {
            // The message type picks the direction. Any type not listed here is dropped without
            // notice.
            if (message.MessageType == ProtocolLayerMessage.MessageTypes.Outgoing)
                processOutgoingMessages(message);

            else if (message.MessageType == ProtocolLayerMessage.MessageTypes.Incoming)
                processIncomingMessages(message);

            else if (message.MessageType == ProtocolLayerMessage.MessageTypes.InternalUp)
                notifyUserApplication(message, null);

            else if (message.MessageType == ProtocolLayerMessage.MessageTypes.InternalDown)
                LowerLayer.ReceiveMessage(message);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Every upward path goes through here. obj is the sender for error reports and null
        /// otherwise.
        /// </summary>
        private void notifyUserApplication(ProtocolLayerMessage message, object obj)
        {
            // With no registered handler, upward messages are discarded.
            if (userApplication != null)
                userApplication(message, obj);
        }
        /// <summary>
        /// This function is call when the message type is outgoing.
        /// </summary>
        /// <param name="message">The message received.</param>
        private void processOutgoingMessages(ProtocolLayerMessage message)
        {
            // The structure MBusData will contain the information required
            // to generate the correct M-Bus layer/application  command.
            MBusData data = message.LayerData as MBusData;

            // Application Reset 0x50, 0x04, User_Data_Block
            if (data.Command == MBusCommands.ApplicationReset)
            {
                outgoingSND_UDAppReset(data);
                return;
            }
            // Master Data Send 0x51 Information
            if (data.Command == MBusCommands.MasterDataSend)
            {
                // For this command LayerData must be an MBusDataRSPUD, because the data blocks are
                // read from it.
                outgoingSND_UDVarData(message.LayerData as MBusDataRSPUD);
                return;
            }
            // Selection of Slaves 0x52 Information
            if (data.Command == MBusCommands.SelectionOfSlaves)
            {
                // For this command LayerData must be an MBusDataSLSEL, which carries the selection
                // fields.
                outgoingSND_UDSLSEL(message.LayerData as MBusDataSLSEL);
                return;
            }
            // Synchronize Action 0x5C Information
            if (data.Command == MBusCommands.SynchronizeAction)
            {
                outgoingSND_UDSyncAction(data);
                return;
            }
            // Report Errors 0x70 Information
            if (data.Command == MBusCommands.SlaveReportErrors)
            {
                outgoingRSP_UDReportErrors(data);
                return;
            }
            // Report Alarms 0x71 Information
            if (data.Command == MBusCommands.SlaveReportAlarms)
            {
                outgoingRSP_UDReportAlarms(data);
                return;
            }
            // Variable Data Respond 0x72 Information 
            if (data.Command == MBusCommands.SlaveVarDataRspH12)
            {
                // H12, H4 and H0 all share one encoder, which checks Command again to decide
                // whether a header is written.
                outgoingRSP_UDVarData(message.LayerData as MBusDataRSPUD);
                return;
            }
            // Variable Data Respond 0x73 Information 
            if (data.Command == MBusCommands.SlaveVarDataRspH4)
            {
                outgoingRSP_UDVarData(message.LayerData as MBusDataRSPUD);
                return;
            }
            // Variable Data Respond 0x7C Information 
            if (data.Command == MBusCommands.SlaveVarDataRspH0)
            {
                outgoingRSP_UDVarData(message.LayerData as MBusDataRSPUD);
                return;
            }
            // Set baud rate 300 0xB8 Information
            if (data.Command == MBusCommands.SetBaud300)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 600 0xB9 Information
            if (data.Command == MBusCommands.SetBaud600)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 1200 0xBA Information
            if (data.Command == MBusCommands.SetBaud1200)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 2400 0xBB Information
            if (data.Command == MBusCommands.SetBaud2400)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 4800 0xBC Information
            if (data.Command == MBusCommands.SetBaud4800)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 9600 0xBD Information
            if (data.Command == MBusCommands.SetBaud9600)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 19200 0xBE Information
            if (data.Command == MBusCommands.SetBaud19200)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Set baud rate 38400 0xBF Information
            if (data.Command == MBusCommands.SetBaud38400)
            {
                outgoingSND_UDBaudrate(data);
                return;
            }
            // Master/Slave Initialization 0x40
            if (data.Command == MBusCommands.MasterSlaveInitialization)
            {
                outgoingSND_NKE(data);
                return;
            }
            // Master Request for CLass 2 Data 0x7B
            if (data.Command == MBusCommands.MasterRequestForClass2Data)
            {
                outgoingREQ_UD2(data);
                return;
            }
            // Master Request for CLass 1 Data 0x5A
            if (data.Command == MBusCommands.MasterRequestForClass1Data)
            {
                outgoingREQ_UD1(data);
                return;
            }
            // Slave ACK Transmission 0xE5
            if (data.Command == MBusCommands.SlaveACKTransmission)
            {
                outgoingACK(data);
                return;
            }
            // If we get here there is an unknown command.
            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(
                ProtocolLayerMessage.MessageTypes.InternalUp,
                ProtocolLayerMessage.MessageKinds.Error,
                "Unknown layer command");

            // An unknown command sends nothing down. It is reported upward as an error, with this
            // layer as the sender.
            notifyUserApplication(msgOutgoing, this);
        }
        /// <summary>
        /// This method is called from ProcessOutgoing-Function
        /// </summary>
        /// <param name="data"></param>
        public void outgoingACK(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;
                        
            // FunctionCode - ACK
            layerData.FunctionCode = FunctionCodes.SlaveACKTransmission;

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This method is called from ProcessOutgoing-Function
        /// </summary>
        /// <param name="data"></param>
        public void outgoingSND_NKE(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - SND_NKE
            layerData.FunctionCode = FunctionCodes.MasterSlaveInitialization;

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This method is called from ProcessOutgoing-Function
        /// </summary>
        /// <param name="data"></param>
        public void outgoingREQ_UD1(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - REQ_UD1
            layerData.FunctionCode = FunctionCodes.MasterRequestForClass1Data;

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This method is called from ProcessOutgoing-Function
        /// </summary>
        /// <param name="data"></param>
        public void outgoingREQ_UD2(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - REQ_UD2
            layerData.FunctionCode = FunctionCodes.MasterRequestForClass2Data;

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// Master Data Send Information (0x51), 
        /// this function called from ProcessOutgoing-Function
        /// </summary>
        
        public void outgoingSND_UDVarData(MBusDataRSPUD data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)
            ProtocolLayerMessage msgOutgoing = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            layerData.InfoCode = InformationCodes.MasterDataSend;
            // FunctionCode - SND_UD
            layerData.FunctionCode = FunctionCodes.MasterSendUserData;

            // Here is all the logic to generate the application layer data
            MemoryStream mem = new MemoryStream();
            // If a block throws partway through, nothing is sent, even for the blocks already
            // written to the stream.
            foreach (MBusData_VDB vdb in data.DataBlocks)
            {
                Telegram_DIB dib = new Telegram_DIB(
                    vdb.DIB.DataType,
                    vdb.DIB.FunctionFieldType,
                    vdb.DIB.StorageNumber,
                    vdb.DIB.Tariff,
                    vdb.DIB.DeviceUnit);

                // A global readout request is written as a DIB alone, with no VIB and no value.
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.GlobalReadoutRequest)
                {
                    dib.DIB.WriteTo(mem);
                    continue;
                }

                // This is thrown before any frame is sent, so the whole message is abandoned.
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.IdleFiller)
                {
                    throw new NotSupportedException("IdleFiller");
                }
                // Manufacturer specific data is written as a DIB followed by raw value bytes, with
                // no VIB.
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.ManufacturerSpecificData)
                {
                    Telegram_VAL VALManSpec = new Telegram_VAL(vdb.DIB.DataType, vdb.UD_DataValue);
                    dib.DIB.WriteTo(mem);
                    VALManSpec.VAL.WriteTo(mem);
                    continue;
                }
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.MoreManufacturerSpecificData)
                {
                    throw new NotSupportedException("MoreManufacturerSpecificData");
                }

                // VIF and VIFE arrive as decimal strings, the form the incoming decoder produces
                // with ToString. Convert.ToByte throws on text that is not a number from 0 to 255.
                byte[] vifeAry = new byte[vdb.VIB.VIFEs.Length];

                for (int i = 0; i < vifeAry.Length; i++)
                {
                    vifeAry[i] = Convert.ToByte(vdb.VIB.VIFEs[i]);
                }

                Telegram_VIB vib = new Telegram_VIB(Convert.ToByte(vdb.VIB.VIF),vifeAry,vdb.VIB.VIFPlainText);
                Telegram_VAL VAL=null;
                // Variable-length values also need VarLengthType to encode their length byte.
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.VariableLength)
                {
                    VAL = new Telegram_VAL(vdb.DIB.DataType, vdb.DIB.VarLengthType, vdb.UD_DataValue);
                }
                else
                {
                    VAL = new Telegram_VAL(vdb.DIB.DataType, vdb.UD_DataValue);
                }
                dib.DIB.WriteTo(mem);
                vib.StreamVIB.WriteTo(mem);
                VAL.VAL.WriteTo(mem);

            }
            // ToArray copies exactly the bytes written. The stream is not reused after this.
            layerData.UserData = mem.ToArray();

           
            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// Application reset, sent as SND_UD. The caller's UserData must not be null, and it is
        /// copied byte for byte.
        /// </summary>
        public void outgoingSND_UDAppReset(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - SND_UD
            layerData.FunctionCode = FunctionCodes.MasterSendUserData;
            layerData.InfoCode = InformationCodes.ApplicationReset;

            // Copying means later changes to the caller's array do not alter the queued frame.
            layerData.UserData = new byte[data.UserData.Length];
            Array.Copy(data.UserData, layerData.UserData, layerData.UserData.Length);
            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// Synchronize Action (0x5C), 
        /// this function called from ProcessOutgoing-Function
        /// </summary>
       public void outgoingSND_UDSyncAction(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - SND_UD
            layerData.FunctionCode = FunctionCodes.MasterSendUserData;
            layerData.InfoCode = InformationCodes.SynchronizeAction;

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// Secection of slaves (0x52), 
        /// this function called from ProcessOutgoing-Function
        /// </summary>
        public void outgoingSND_UDSLSEL(MBusDataSLSEL data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - SND_UD
            layerData.FunctionCode = FunctionCodes.MasterSendUserData;
            layerData.InfoCode = InformationCodes.SelectionOfSlaves;
            //UserData is empty if all slaves get selected

            if (String.IsNullOrEmpty(data.IdentificationNumber))
            {
                layerData.UserData = new byte[0];
            }
            else if (String.IsNullOrEmpty(data.FabricationNumber))
            {
                // 8-byte layout: bytes 0 to 3 are the identification BCD, bytes 4 and 5 the
                // manufacturer, byte 6 the generation, and byte 7 the device code.
                layerData.UserData =new byte[8];
                byte[] bcd = MBusBitConverter.GetBytesBCD8(data.IdentificationNumber);
                Array.Copy(bcd, layerData.UserData, bcd.Length);
                bcd = MBusBitConverter.GetBytesManufacturer(data.ManufacturerIdentification);
                // The manufacturer bytes start at offset 4. Byte 6 is written next, so anything
                // longer than two bytes would be overwritten.
                Array.Copy(bcd, 0, layerData.UserData, 4, bcd.Length);
                layerData.UserData[6] = data.Generation;
                // The device name must exist in Telegram_DHTable, because its code is read from
                // the row that is found.
                DataRow row = Telegram_DHTable.FindRecord(data.Device);
                layerData.UserData[7] =(byte) Telegram_DHTable.GetCode(row);
                
            }
            else
            {
                // 14-byte layout: the 8 bytes above, then the fixed bytes 8 and 9, then the
                // fabrication BCD in bytes 10 to 13. That is 4 + 2 + 1 + 1 + 2 + 4 = 14.
                layerData.UserData = new byte[14];
                //Identification Number from 0….9999 9999
                byte[] bcd = MBusBitConverter.GetBytesBCD8(data.IdentificationNumber);
                Array.Copy(bcd, layerData.UserData, bcd.Length);
                //3 characters according list telegram 2.10 table 4 
                bcd = MBusBitConverter.GetBytesManufacturer(data.ManufacturerIdentification);
                Array.Copy(bcd, 0, layerData.UserData, 4, bcd.Length);
                //Version [00h….FFh] UINT8
                layerData.UserData[6] = data.Generation;
                //Code from telegram 2.0 Table6
                DataRow row = Telegram_DHTable.FindRecord(data.Device);
                layerData.UserData[7] = (byte)Telegram_DHTable.GetCode(row);
                // Bytes 8 and 9 are constants written ahead of the fabrication number, which the
                // incoming decoder reads from offset 10.
                layerData.UserData[8] = 0x0C;
                layerData.UserData[9] = 120;
                //complex
                bcd = MBusBitConverter.GetBytesBCD8(data.FabricationNumber);
                Array.Copy(bcd, 0, layerData.UserData, 10, bcd.Length);
            }
           
            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// Set Baudrate 300 to 38400 (0xB8 to 0xBF), 
        /// this function called from ProcessOutgoing-Function
        /// </summary>
       
        public void outgoingSND_UDBaudrate(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // FunctionCode - SND_UD
            layerData.FunctionCode = FunctionCodes.MasterSendUserData;

            // A command outside these eight leaves InfoCode at the LayerDataAPP default.
            if (data.Command == MBusCommands.SetBaud300)
                layerData.InfoCode = InformationCodes.SetBaud300;
            else if (data.Command == MBusCommands.SetBaud600)
                layerData.InfoCode = InformationCodes.SetBaud600;
            else if (data.Command == MBusCommands.SetBaud1200)
                layerData.InfoCode = InformationCodes.SetBaud1200;
            else if (data.Command == MBusCommands.SetBaud2400)
                layerData.InfoCode = InformationCodes.SetBaud2400;
            else if (data.Command == MBusCommands.SetBaud4800)
                layerData.InfoCode = InformationCodes.SetBaud4800;
            else if (data.Command == MBusCommands.SetBaud9600)
                layerData.InfoCode = InformationCodes.SetBaud9600;
            else if (data.Command == MBusCommands.SetBaud19200)
                layerData.InfoCode = InformationCodes.SetBaud19200;
            else if (data.Command == MBusCommands.SetBaud38400)
                layerData.InfoCode = InformationCodes.SetBaud38400;


            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        
        /// <summary>
        /// This function is called by ProcessOutoing-Function
        /// </summary>
        private void outgoingRSP_UDReportErrors(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)
            ProtocolLayerMessage msgOutgoing = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;
            layerData.DeviceAddress = data.DeviceAddress;
            layerData.InfoCode = InformationCodes.SlaveReportErrors;
            // FunctionCode - RSP_UD
            layerData.FunctionCode = FunctionCodes.SlaveUserDataResponse;

            // Empty input leaves UserData unassigned rather than setting it to an empty array
            // copy.
            if (data.UserData.Length > 0)
            {
                layerData.UserData = new byte[data.UserData.Length];
                Array.Copy(data.UserData, layerData.UserData, layerData.UserData.Length);
            }

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This function is called by ProcessOutoing-Function
        /// </summary>
        private void outgoingRSP_UDReportAlarms(MBusData data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;
            layerData.DeviceAddress = data.DeviceAddress;
            layerData.InfoCode = InformationCodes.SlaveReportAlarms;
            // FunctionCode - RSP_UD
            layerData.FunctionCode = FunctionCodes.SlaveUserDataResponse;
            layerData.UserData = new byte[1];
            // data.UserData must hold at least one byte. Any bytes after the first are dropped.
            layerData.UserData[0] = data.UserData[0];

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This function is called by ProcessOutgoing-Function
        /// </summary>
        private void outgoingRSP_UDVarData(MBusDataRSPUD data)
        {
            // A new protocol layer message will be created (this message is
            // similar to a M-Bus command)

            ProtocolLayerMessage msgOutgoing = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);

            // A new layer data structure will be created. This structure doesn't
            // contain any raw data. It contains all the information needed
            // to generate M-Bus Layer/Application commands.
            LayerDataAPP layerData = new LayerDataAPP();
            msgOutgoing.LayerData = layerData;

            // Address of the slave to send the command to
            layerData.DeviceAddress = data.DeviceAddress;
            // the commands share their names with the CI codes 72, 78 and 7A
            layerData.InfoCode = (InformationCodes)Enum.Parse(typeof(InformationCodes), data.Command.ToString());
            // FunctionCode - RSP_UD
            layerData.FunctionCode = FunctionCodes.SlaveUserDataResponse;

            MemoryStream mem = new MemoryStream();
            // H0 writes no header, so the user data starts directly with the first DIB.
            if (data.Command == MBusCommands.SlaveVarDataRspH0)
            {
               //Do Nothing
            }
            else if (data.Command == MBusCommands.SlaveVarDataRspH4)
            {
                // the 4-byte header: access number, status, signature
                mem.WriteByte(dh_accessNumber++);
                mem.WriteByte((byte)data.Header.Status);
                mem.Write(BitConverter.GetBytes((ushort)data.Header.Signature), 0, 2);
            }
            else if (data.Command == MBusCommands.SlaveVarDataRspH12)
            {
                // The header must be in the stream before any block, because the receiver parses
                // it first.
                Telegram_DH DH = new Telegram_DH(
                    data.Header.IdentificationNumber,
                    data.Header.ManufacturerIdentification,
                    data.Header.Version,
                    data.Header.DeviceType,
                    dh_accessNumber++,
                    data.Header.Status,
                    data.Header.Signature);
                DH.DH.WriteTo(mem);
            }
            else
            {
                // Any other command reuses the message as an upward warning, and nothing is sent
                // down.
                msgOutgoing.MessageType =
                    ProtocolLayerMessage.MessageTypes.InternalUp;
                msgOutgoing.MessageKind =
                    ProtocolLayerMessage.MessageKinds.Warning;
                msgOutgoing.MessageInfo = "Unexpected command RSP_UD message";
                notifyUserApplication(msgOutgoing, null);
                return;
            }

            foreach (MBusData_VDB vdb in data.DataBlocks)
            {
                Telegram_DIB dib = new Telegram_DIB(
                    vdb.DIB.DataType,
                    vdb.DIB.FunctionFieldType,
                    vdb.DIB.StorageNumber,
                    vdb.DIB.Tariff,
                    vdb.DIB.DeviceUnit);

                // Manufacturer specific data is written as a DIB followed by raw value bytes,
                // without a VIB.
                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.ManufacturerSpecificData)
                {
                    dib.DIB.WriteTo(mem);
                    Telegram_VAL VALManSpec = new Telegram_VAL(vdb.DIB.DataType, vdb.UD_DataValue);
                    VALManSpec.VAL.WriteTo(mem);
                    continue;
                }

                // Unlike SND_UD, this path has no special case for global readout, idle filler or
                // more manufacturer data. Those types go through the VIB path.
                byte[] vifeAry = new byte[vdb.VIB.VIFEs.Length];

                for (int i = 0; i < vifeAry.Length; i++)
                {
                    vifeAry[i] = Convert.ToByte(vdb.VIB.VIFEs[i]);
                }

                Telegram_VIB vib = new Telegram_VIB(Convert.ToByte(vdb.VIB.VIF), vifeAry, vdb.VIB.VIFPlainText);
                 
                Telegram_VAL VAL = null;

                if (vdb.DIB.DataType == Telegram_DIB.DataTypes.VariableLength)
                {
                    VAL = new Telegram_VAL(vdb.DIB.DataType, vdb.DIB.VarLengthType, vdb.UD_DataValue);
                }
                else
                {
                    VAL = new Telegram_VAL(vdb.DIB.DataType, vdb.UD_DataValue);
                }
                dib.DIB.WriteTo(mem);
                vib.StreamVIB.WriteTo(mem);
                VAL.VAL.WriteTo(mem);

            }
            layerData.UserData = mem.ToArray();

            // Send the message out
            LowerLayer.ReceiveMessage(msgOutgoing);
        }
        /// <summary>
        /// This function is call when the message type is incoming.
        /// </summary>
        /// 
        /// <param name="message">The message received from the M-Bus slave.</param>
        private void processIncomingMessages(ProtocolLayerMessage message)
        {
            // The layer data contains the raw incoming data from the M-Bus.
            LayerDataDLL data = message.LayerData as LayerDataDLL;

            // ACK
            if (data.FrameType == ProtocolLayerStdDLL.FrameTypes.SingleCharacter)
            {
                incomingACK(data);
                return;
            }

           // The function is taken from the C field. From here on the CI field decides what the
           // payload means.
           C_FieldFunction function = MBusBitConverter.Get_C_Field_Function(data.FieldC);
           
            //SND_NKE
            if (function==C_FieldFunction.SND_NKE)
            {
                incomingSND_NKE(data);
                return;
            }
            // REQ_UD1
            if (function == C_FieldFunction.REQ_UD1)
            {
                incomingREQ_UD1(data);
                return;
            }

           
            // REQ_UD2
            if (function == C_FieldFunction.REQ_UD2)
            {
                incomingREQ_UD2(data);
                return;
            }
            // RSP_UD
            if (function == C_FieldFunction.RSP_UD)
            {
                incomingRSP_UD(data);
                return;
            }
            // SND_UD
            if (function == C_FieldFunction.SND_UD)
            {
                incomingSND_UD(data);
                return;
            }
            // If execution gets to here there is an unknown header or
            // trailer field. Ignore
        }
		/// <summary>
		/// This function is called from processIncomingMessages
		/// </summary>
		/// <param name="data"></param>
		private void incomingACK(LayerDataDLL data)
        {
            // Create the protocol layer message. All messages to the upper
            // protocol layer must be Incoming.
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            layerData.Command = MBusCommands.SlaveACKTransmission;

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

        /// <summary>
        /// This function is called from processIncomingMessages
        /// </summary>
        /// <param name="data"></param>
        private void incomingSND_NKE(LayerDataDLL data)
        {
            // Create the protocol layer message. All messages to the upper
            // protocol layer must be Incoming.
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            message.LayerData = layerData;

            layerData.Command = MBusCommands.MasterSlaveInitialization;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            notifyUserApplication(message, null);
        }
        /// <summary>
        /// This function is called from processIncomingMessages
        /// </summary>
        /// <param name="data"></param>
        private void incomingREQ_UD1(LayerDataDLL data)
        {
            // Create the protocol layer message. All messages to the upper
            // protocol layer must be Incoming.
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            message.LayerData = layerData;

            layerData.Command = MBusCommands.MasterRequestForClass1Data;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            notifyUserApplication(message, null);
        }
        /// <summary>
        /// This function is called from processIncomingMessages
        /// </summary>
        /// <param name="data"></param>
        private void incomingREQ_UD2(LayerDataDLL data)
        {
            // Create the protocol layer message. All messages to the upper
            // protocol layer must be Incoming.
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            message.LayerData = layerData;

            layerData.Command = MBusCommands.MasterRequestForClass2Data;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            notifyUserApplication(message, null);
        }
		/// <summary>
		/// This function is called from processIncomingMessages
		/// </summary>
		/// <param name="data"></param>
		private void incomingRSP_UD(LayerDataDLL data)
        {
            // The CI byte is cast straight to the enum. Unlisted values fall through to the
            // warning at the end.
            InformationCodes infoCode = (InformationCodes)data.FieldCI;


			ProtocolLayerMessage message;
			MBusData layerData;

			// Check for a SlaveReportAlarms
			if (infoCode == InformationCodes.SlaveReportAlarms)
            {
                // Create the protocol layer message. All messages to the upper
                // protocol layer must be Incoming.
                message = new
                    ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

                layerData = new MBusData();
                message.LayerData = layerData;

                layerData.Command = MBusCommands.SlaveReportAlarms;
                layerData.DeviceAddress = data.FieldA;
                layerData.UserData = data.UserData;
                // This repeats the assignment made above and has no further effect.
                message.LayerData = layerData;

                notifyUserApplication(message, null);
                return;
            }
            // Check for a SlaveReportErrors
            if (infoCode == InformationCodes.SlaveReportErrors)
            {
                // Create the protocol layer message. All messages to the upper
                // protocol layer must be Incoming.
                message = new
                    ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

                layerData = new MBusData();
                message.LayerData = layerData;

                layerData.Command = MBusCommands.SlaveReportErrors;
                layerData.DeviceAddress = data.FieldA;
                layerData.UserData = data.UserData;
                message.LayerData = layerData;

                notifyUserApplication(message, null);
                return;
            }

            // Check for a SlaveVarDataRspH0, SlaveVarDataRspH4, SlaveVarDataRspH12
            if (infoCode == InformationCodes.SlaveVarDataRspH0 ||
                infoCode == InformationCodes.SlaveVarDataRspH4||
                infoCode == InformationCodes.SlaveVarDataRspH12)
            {
               incomingRSP_UDVarData(data);
                return;
            }

			// If execution gets to here there is an unknown header or
			// trailer field.
			ProtocolLayerMessage m = new
				ProtocolLayerMessage(
				ProtocolLayerMessage.MessageTypes.InternalUp,
				ProtocolLayerMessage.MessageKinds.Warning,
				"Unexpected CI field in RSP_UD message");

            notifyUserApplication(m, null);
        }

        /// <summary>
        /// This function is called from incomingRSP_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingRSP_UDVarData(LayerDataDLL data)
        {
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            InformationCodes infoCode = (InformationCodes)data.FieldCI;
            MBusDataRSPUD layerData = new MBusDataRSPUD();
            // All parsers below read sequentially from this stream. Each constructor advances the
            // position past the bytes it consumes.
            MemoryStream mem = new MemoryStream(data.UserData, 0, data.UserData.Length);
            // The raw bytes are kept alongside the decoded blocks.
            layerData.UserData = data.UserData;
            
            if (infoCode == InformationCodes.SlaveVarDataRspH0)
            {
                traceMessageLevel(
                    3,
                    layerName,
                    $"Variable data respond (0 byte header)",
                    DriverBase4.TraceDirections.trcInOut);

                layerData.Command = MBusCommands.SlaveVarDataRspH0;
            }
            else if (infoCode == InformationCodes.SlaveVarDataRspH4)
            {
                traceMessageLevel(
                    3,
                    layerName,
                    $"Variable data respond (4 byte header)",
                    DriverBase4.TraceDirections.trcInOut);

                layerData.Command = MBusCommands.SlaveVarDataRspH4;
                layerData.Header.AccessNumber = (byte)mem.ReadByte();
                layerData.Header.Status = (Telegram_DH.DHStates)mem.ReadByte();
                layerData.Header.Signature = (Telegram_DH.Signatures)((mem.ReadByte() | mem.ReadByte() << 8) & 0xFF00);
            }
            else if (infoCode == InformationCodes.SlaveVarDataRspH12)
            {
                traceMessageLevel(
                    3,
                    layerName,
                    $"Variable data respond (12 byte header)",
                    DriverBase4.TraceDirections.trcInOut);

                layerData.Command = MBusCommands.SlaveVarDataRspH12;

                // This reads the 12 header bytes, so the block loop below begins right after the
                // header.
                Telegram_DH telegramDH = new Telegram_DH(mem);

                MBusData_HD header = new MBusData_HD();
                header.IdentificationNumber = telegramDH.IdentificationNumber;
                header.Version = telegramDH.Version;
                header.DeviceType = telegramDH.DeviceType;
                header.Status= telegramDH.Status;
                header.Signature= telegramDH.Signature;
                header.ManufacturerIdentification =  telegramDH.ManufacturerIdentification;
                header.AccessNumber =  telegramDH.AccessNumber;
                layerData.Header = header;
                
                traceMessageLevel(
                   3,
                   layerName,
                   $"Header Ident={telegramDH.IdentificationNumber} " +
                    $"Manu={telegramDH.ManufacturerIdentification} " +
                    $"Version={telegramDH.Version} " +
                    $"Device={telegramDH.DeviceType} " +
                    $"Access_No={telegramDH.AccessNumber} " +
                    $"Status={telegramDH.Status.ToString()} " +
                    $"Sig={telegramDH.Signature.ToString()}",
                   DriverBase4.TraceDirections.trcInOut);
            }
            else
            {
                message.MessageType =
                    ProtocolLayerMessage.MessageTypes.InternalUp;
                message.MessageKind =
                    ProtocolLayerMessage.MessageKinds.Warning;
                message.MessageInfo = "Unexpected CI field in RSP_UD message";
                notifyUserApplication(message, null);
                return;
            }

            // Blocks are parsed until every user data byte is consumed. An exception from a parser
            // aborts the whole frame without notifying anyone.
            while (mem.Position < mem.Length)
            {
                Telegram_DIB DIB = new Telegram_DIB(mem);
                MBusData_VDB dataBlock = new MBusData_VDB();
                dataBlock.DIB = new MBusData_DIB();
                dataBlock.DIB.DataType = DIB.DataType;
                dataBlock.DIB.DeviceUnit = DIB.DeviceUnit;
                dataBlock.DIB.Tariff = DIB.Tariff;
                dataBlock.DIB.StorageNumber = DIB.StorageNumber;
                dataBlock.DIB.FunctionFieldType = DIB.FunctionType;

                traceMessageLevel(3,
                    layerName,
                    $"DIB Unit={DIB.DeviceUnit} Tariff={DIB.Tariff} StorageNo={DIB.StorageNumber} " +
                    $"Function={DIB.FunctionType.ToString()} DataType={DIB.DataType.ToString()}",
                    DriverBase4.TraceDirections.trcInOut);

                // idle filler carries nothing
                if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.IdleFiller)
                {
                    continue;
                }
                // Manufacturer specific data (0F, or 1F with more records to come) has no VIB, so
                // the value reader consumes the following bytes directly.
                if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.ManufacturerSpecificData || dataBlock.DIB.DataType == Telegram_DIB.DataTypes.MoreManufacturerSpecificData)
                {
                    Telegram_VAL VALManSpec = new Telegram_VAL(DIB.DataType, mem);
                    dataBlock.UD_DataValue = VALManSpec.DataValue;
                    traceMessageLevel(3,
                        layerName,
                        $"Manufacturer Value={VALManSpec.DataValue}",
                        DriverBase4.TraceDirections.trcInOut);
                }
                else
                {
                    // The VIB parser is given the CI byte along with the stream.
                    Telegram_VIB VIB = new Telegram_VIB(data.FieldCI, mem);
                    dataBlock.VIB = new MBusData_VIB();
                    dataBlock.VIB.VIFEs = new string[VIB.VIFEs.Length];

                    for (int i = 0; i < dataBlock.VIB.VIFEs.Length; i++)
                    {
                        // VIFEs are stored as decimal strings. The outgoing encoders turn them
                        // back into bytes with Convert.ToByte.
                        dataBlock.VIB.VIFEs[i] = VIB.VIFEs[i].ToString();
                    }
                    dataBlock.VIB.VIF = VIB.VIF.ToString();
                    dataBlock.VIB.VIFPlainText = VIB.VIFPlainText;

                    // This builds a hex text of the VIFEs for tracing only. For example, the VIFEs
                    // 0x3B 0x12 give "$3B $12 ".
                    StringBuilder s = new StringBuilder();
                    foreach (byte b in VIB.VIFEs)
                    {
                        s.AppendFormat("${0:X2} ", b);
                    }
                    
                    Telegram_VAL VAL = new Telegram_VAL(DIB.DataType, mem);
                    // VarLengthType is only meaningful for variable-length values, so it is copied
                    // only for those.
                    if(VAL.DataType== Telegram_DIB.DataTypes.VariableLength)
                    {
                        dataBlock.DIB.VarLengthType = VAL.VarLengthType;
                    }
                    dataBlock.UD_DataValue = VAL.DataValue;
                    traceMessageLevel(3,
                        layerName,
                        $"VIB ${VIB.VIF:X2} {s.ToString()} Value={VAL.DataValue}",
                        DriverBase4.TraceDirections.trcInOut);
                }

                layerData.DataBlocks.Add(dataBlock);
            }

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }
        /// <summary>
        /// This method is called from ProcessIncoming-Function
        /// </summary>
        /// <param name="data"></param>
        private void incomingSND_UD(LayerDataDLL data)
        {
            // Check for ApplicationReset Media Access Header Bytes 50 04
            if (data.FieldCI == (byte)InformationCodes.ApplicationReset)//Application_Reset
            {
                incomingApplicationReset(data);
                return;
            }

            // Check for SynchronizeAction  0x5C
            if (data.FieldCI == (byte)InformationCodes.SynchronizeAction)
            {
                incomingSynchronizeAction(data);
                return;
            }

            // Check for Media Access Header (0x51)
            if (data.FieldCI == (byte)InformationCodes.MasterDataSend)
            {
                incomingSND_UDVarData(data);
                return;
            }

            // Check for Media Access Header Bytes 52 
            if (data.FieldCI == (byte)InformationCodes.SelectionOfSlaves)
            {
                incomingSND_UDSLSEL(data);
                return;
            }
            // Check for SetBaudrate 300   Media Access 0xb8
            if (data.FieldCI == (byte)InformationCodes.SetBaud300)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud300);
                return;
            }
            // Check for SetBaudrate 600   Media Access 0xb9
            if (data.FieldCI == (byte)InformationCodes.SetBaud600)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud600);
                return;
            }
            // Check for SetBaudrate 1200   Media Access 0xBa
            if (data.FieldCI == (byte)InformationCodes.SetBaud1200)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud1200);
                return;
            }
            // Check for SetBaudrate 2400   Media Access 0xBb
            if (data.FieldCI == (byte)InformationCodes.SetBaud2400)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud2400);
                return;
            }
            // Check for SetBaudrate 4800   Media Access 0xBc
            if (data.FieldCI == (byte)InformationCodes.SetBaud4800)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud4800);
                return;
            }
            // Check for SetBaudrate 9600   Media Access 0xBd
            if (data.FieldCI == (byte)InformationCodes.SetBaud9600)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud9600);
                return;
            }
            // Check for SetBaudrate 19200   Media Access 0xBe
            if (data.FieldCI == (byte)InformationCodes.SetBaud19200)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud19200);
                return;
            }
            // Check for SetBaudrate 38400   Media Access 0xbf
            if (data.FieldCI == (byte)InformationCodes.SetBaud38400)
            {
                incomingSetBaudrate(data, MBusCommands.SetBaud38400);
                return;
            }
            // If execution gets to here there is an unknown header or
            // trailer field.
            ProtocolLayerMessage message = new
                ProtocolLayerMessage(
                ProtocolLayerMessage.MessageTypes.InternalUp,
                ProtocolLayerMessage.MessageKinds.Warning,
                "Unexpected CI field in SND_UD message");

            notifyUserApplication(message, null);
        }
        /// <summary>
        /// This function is called from incomingSND_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingApplicationReset(LayerDataDLL data)
        {
            traceMessageLevel(
                3,
                layerName,
                $"Master application reset request",
                DriverBase4.TraceDirections.trcInOut);

            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            layerData.Command = MBusCommands.ApplicationReset;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

        /// <summary>
        /// This function is called from incomingSND_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingSynchronizeAction(LayerDataDLL data)
        {
            traceMessageLevel(
                3,
                layerName,
                $"Master synchronize action request",
                DriverBase4.TraceDirections.trcInOut);

            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            layerData.Command = MBusCommands.SynchronizeAction;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

        /// <summary>
        /// This function is called from incomingSND_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingSetBaudrate(LayerDataDLL data,MBusCommands baudRateCommand)
        {
            traceMessageLevel(
                3,
                layerName,
                $"Set baud rate request",
                DriverBase4.TraceDirections.trcInOut);

            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusData layerData = new MBusData();
            layerData.Command = baudRateCommand;
            layerData.DeviceAddress = data.FieldA;
            layerData.UserData = data.UserData;

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

        /// <summary>
        /// This function is called from incomingSND_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingSND_UDSLSEL(LayerDataDLL data)
        {
            traceMessageLevel(
                3,
                layerName,
                $"Slave selection",
                DriverBase4.TraceDirections.trcInOut);

            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            // The decoded selection is sent upward as an MBusDataSLSEL, and the raw user data is
            // kept as well.
            MBusDataSLSEL layerData = new MBusDataSLSEL();

            layerData.Command = MBusCommands.SelectionOfSlaves;

            layerData.UserData = data.UserData;

            layerData.DeviceAddress = data.FieldA;
            // At least 8 bytes are needed for the fixed identification fields. A shorter payload
            // leaves them unset, the same case the encoder uses to select all slaves.
            if (data.UserData.Length > 7)
            {
                layerData.IdentificationNumber = MBusBitConverter.GetStringFromBCD(data.UserData,0,4);
                layerData.ManufacturerIdentification = MBusBitConverter.GetStringManufacturer(data.UserData,4);
                layerData.Generation = data.UserData[6];
                // The device code must be present in Telegram_DHTable, because the row's Name
                // column is read.
                DataRow row = Telegram_DHTable.FindRecord(data.UserData[7]);
                layerData.Device = row["Name"].ToString();
                // The fabrication number is "" unless the payload has exactly the 14-byte layout.
                layerData.FabricationNumber = "";
                if (data.UserData.Length == 14)
                {
                    // The fabrication BCD sits at offsets 10 to 13, after the two fixed bytes.
                    layerData.FabricationNumber = MBusBitConverter.GetStringFromBCD(data.UserData, 10, 4); 
                }
            }

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

        /// <summary>
        /// This function is called from incomingSND_UD
        /// </summary>
        /// <param name="data"></param>
        private void incomingSND_UDVarData(LayerDataDLL data)
        {
            traceMessageLevel(
                3,
                layerName,
                $"Master data send to slave",
                DriverBase4.TraceDirections.trcInOut);

            ProtocolLayerMessage message = new
                ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

            MBusDataRSPUD layerData = new MBusDataRSPUD();

            layerData.Command = MBusCommands.MasterDataSend;

            layerData.UserData = data.UserData;

            layerData.DeviceAddress = data.FieldA;

            // The payload starts directly with data blocks, because SND_UD variable data carries
            // no header.
            MemoryStream mem = new MemoryStream(data.UserData, 0, data.UserData.Length);

            while (mem.Position < mem.Length)
            {
                Telegram_DIB DIB = new Telegram_DIB(mem);
                MBusData_VDB dataBlock = new MBusData_VDB();
                dataBlock.DIB = new MBusData_DIB();
                dataBlock.DIB.DataType = DIB.DataType;
                dataBlock.DIB.DeviceUnit = DIB.DeviceUnit;
                dataBlock.DIB.Tariff = DIB.Tariff;
                dataBlock.DIB.StorageNumber = DIB.StorageNumber;
                dataBlock.DIB.FunctionFieldType = DIB.FunctionType;

                traceMessageLevel(3,
                    layerName,
                    $"DIB Unit={DIB.DeviceUnit} Tariff={DIB.Tariff} StorageNo={DIB.StorageNumber} " +
                    $"Function={DIB.FunctionType.ToString()} DataType={DIB.DataType.ToString()}",
                    DriverBase4.TraceDirections.trcInOut);

                // A global readout request is only a DIB. Empty VIB fields and an empty value keep
                // consumers away from null.
                if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.GlobalReadoutRequest)
                {
                    dataBlock.VIB = new MBusData_VIB();
                    dataBlock.VIB.VIFEs = new string[0];
                    dataBlock.VIB.VIF = "";
                    dataBlock.VIB.VIFPlainText = "";
                    dataBlock.UD_DataValue = "";
                }
                else if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.ManufacturerSpecificData)
                {
                    Telegram_VAL VALManSpec = new Telegram_VAL(DIB.DataType, mem);
                    dataBlock.UD_DataValue = VALManSpec.DataValue;
                    traceMessageLevel(3,
                        layerName,
                        $"Manufacturer Value={VALManSpec.DataValue}",
                        DriverBase4.TraceDirections.trcInOut);
                }
                else
                {
                    // These two data types stop decoding with an exception, so no message reaches
                    // the application.
                    if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.MoreManufacturerSpecificData)
                    {
                        throw new NotSupportedException("MoreManufacturerSpecificData");
                    }
                    if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.IdleFiller)
                    {
                        throw new NotSupportedException("IdleFiller");
                    }

                    // The VIB is read from the stream before the value, matching the encoder's
                    // order of DIB, VIB, then value.
                    Telegram_VIB VIB = new Telegram_VIB(data.FieldCI, mem);
                    
                    dataBlock.VIB = new MBusData_VIB();
                    dataBlock.VIB.VIF = VIB.VIF.ToString();
                    dataBlock.VIB.VIFEs = new string[VIB.VIFEs.Length];
                    for (int i = 0; i < dataBlock.VIB.VIFEs.Length; i++)
                    {
                        dataBlock.VIB.VIFEs[i] = VIB.VIFEs[i].ToString();
                    }
                    dataBlock.VIB.VIFPlainText = VIB.VIFPlainText;

                    StringBuilder s = new StringBuilder();
                    foreach (byte b in VIB.VIFEs)
                    {
                        s.AppendFormat("${0:X2} ", b);
                    }

                    Telegram_VAL VAL = new Telegram_VAL(DIB.DataType, mem);
                    if (VAL.DataType == Telegram_DIB.DataTypes.VariableLength)
                    {
                        dataBlock.DIB.VarLengthType = VAL.VarLengthType;
                    }
                    dataBlock.UD_DataValue = VAL.DataValue;
                    traceMessageLevel(3,
                        layerName,
                        $"VIB ${VIB.VIF:X2} {s.ToString()} Value={VAL.DataValue}",
                        DriverBase4.TraceDirections.trcInOut);
                }

                layerData.DataBlocks.Add(dataBlock);
            }

            message.LayerData = layerData;
            notifyUserApplication(message, null);
        }

		#endregion
	}
}
