/*
 * Frames outgoing M-Bus requests and replies into bytes for the lower layer, and turns incoming
 * frames back into frame type, C, A, CI and user data for the upper layer. Outgoing application
 * data picks a frame type and C field, encodeFrame builds the bytes, and sendToLower may start a
 * one-shot receive timer. An incoming frame stops that timer and is decoded into the shared
 * incoming fields and replyUserData. It then toggles the master FCB for the frame's address and is
 * passed up as a LayerDataDLL. If the timer runs out first, a Timeout message goes up instead.
 */
using System;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.Layer;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Converter;
using System.IO;
using System.Threading;


namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std
{
	/// <summary>
	/// Sits between an upper and a lower ProtocolLayer and exposes the receive timeout through
	/// IMBusLayerSetup.
	/// </summary>
	public class ProtocolLayerStdDLL : ProtocolLayer, IMBusLayerSetup
	{
		/// <summary>
		/// decodeFrame picks the incoming type from the first byte, and for FRAMESTART frames from
		/// the length byte, where 3 means ControlFrame.
		/// </summary>
		public enum FrameTypes {SingleCharacter=0,ShortFrame=1,ControlFrame=2,LongFrame=3};

		/// <summary>
		/// A short frame is always five bytes starting with SHORTSTART, control and long frames
		/// open with FRAMESTART twice around the length bytes, all frames but ACK end with
		/// FRAMESTOP, and ACK alone is a whole single-character frame.
		/// </summary>
		public const byte SHORTSTART=0x10; 
		public const byte FRAMESTART=0x68; 
		public const byte FRAMESTOP=0x16; 
		public const byte ACK=0xE5; 

		/// <summary>
		/// masterC supplies C fields for requests this side sends and has its FCB toggled after
		/// each decoded reply; slaveC supplies C fields only for RSP_UD replies.
		/// </summary>
		private CFieldControl masterC;
		private CFieldControl slaveC;

		/// <summary>
		/// Hold the last frame sent; decodeFrame reads outgoingFieldA to give an incoming ACK its
		/// address.
		/// </summary>
		private FrameTypes outgoingFrameType;
		private byte outgoingFieldA;
		private byte outgoingFieldC;
		private byte outgoingFieldCI;

		/// <summary>
		/// Overwritten by every decode and copied into the LayerDataDLL sent upward.
		/// </summary>
		private FrameTypes incomingFrameType;
		private byte incomingFieldA;
		private byte incomingFieldC;
		private byte incomingFieldCI;

		private MemoryStream incomingStream;
		private MemoryStream outgoingStream;

		/// <summary>
		/// User data part of the last decoded frame; empty for every frame type but LongFrame.
		/// </summary>
		private byte[] replyUserData;
		/// <summary>
		/// Milliseconds used to start timerTimeoutReceive; stays 0 until Set stores a value.
		/// </summary>
		private int receiveTimeout;
		/// <summary>
		/// Chunks gathered by receiveDataComplete, with receiveBufferIdx as the next free position.
		/// </summary>
		private byte[] receiveBuffer = new byte[512];
		private int receiveBufferIdx;
		private System.Threading.Timer timerTimeoutReceive;

		public ProtocolLayerStdDLL(string name) : base(name)
		{
			//Outgoing internal variable initialisation
			outgoingFrameType = FrameTypes.SingleCharacter;
			outgoingFieldC=0;
			outgoingFieldA=0;
			outgoingFieldCI=0;
			
			//Incoming internal variable initialisation
			incomingFrameType = FrameTypes.SingleCharacter;
			incomingFieldC=0;
			incomingFieldA=0;
			incomingFieldCI=0;
			
			//Initialisation
			masterC = new CFieldControl();
			slaveC = new CFieldControl();
			incomingStream = new MemoryStream();
			outgoingStream = new MemoryStream();
			replyUserData = new byte[0];
			// Created with both times Infinite, so no callback fires until sendToLower starts it.
			timerTimeoutReceive = new System.Threading.Timer(new TimerCallback(timerTimeoutReceiveCallback),null,Timeout.Infinite,Timeout.Infinite);
			
		}

		/// <summary>
		/// Only ReceiveTimeout is handled; the unboxing cast needs a boxed int, so a long, string
		/// or null falls back to 4000 ms. Other parameter types are ignored.
		/// </summary>
		public void Set(Parameters parameterType,object parameterValue)
		{
			if (parameterType==Parameters.ReceiveTimeout)
			{
				try
				{
					receiveTimeout = (int)parameterValue;
				}
				catch
				{
					receiveTimeout = 4000;		
				}
			}
		}
		/// <summary>
		/// Returns the boxed timeout, or null for any parameter other than ReceiveTimeout.
		/// </summary>
		public object Get(Parameters parameterType)
		{
			if (parameterType==Parameters.ReceiveTimeout)
			{
				return receiveTimeout;		
			}
			else
			{
				return null;
			}
		}
		
		/// <summary>
		/// Message types other than the four tested here are dropped without any action.
		/// </summary>
		protected override void processMessage(ProtocolLayerMessage message)
		{
			//Message from upper layer, process message and send to lower layer
			if (message.MessageType==ProtocolLayerMessage.MessageTypes.Outgoing)		
			{
				processOutgoingMessages(message);
			}
				//Repeat message from internal timer, send to lower layer only
			else if (message.MessageType==ProtocolLayerMessage.MessageTypes.InternalDown)
			{
				// Internal messages are passed on as they are, without framing.
				LowerLayer.ReceiveMessage(message);
			}	
				//Message from lower layer, process message and send to upper layer
			else if (message.MessageType==ProtocolLayerMessage.MessageTypes.Incoming)
			{
				processIncomingMessages(message);
			}	
				//Repeat message from internal timer, send to upper layer only
			else if (message.MessageType==ProtocolLayerMessage.MessageTypes.InternalUp)
			{
				UpperLayer.ReceiveMessage(message);
			}	
		}

		/// <summary>
		/// LayerData must be a LayerDataAPP; any other type gives null here and reading
		/// FunctionCode then throws. Function codes not listed send nothing.
		/// </summary>
		private void processOutgoingMessages(ProtocolLayerMessage message)
		{
			LayerDataAPP data = message.LayerData as LayerDataAPP;
			if (data.FunctionCode==FunctionCodes.SlaveACKTransmission)
			{
				outgoingSND_ACK(data);
			}
			else if (data.FunctionCode==FunctionCodes.MasterSlaveInitialization)
			{
				outgoingSND_NKE(data);
			}
			else if (data.FunctionCode==FunctionCodes.MasterSendUserData)
			{
				outgoingSND_UD(data);
			}
			else if (data.FunctionCode==FunctionCodes.MasterRequestForClass1Data)
			{
				outgoingREQ_UD1(data);
			}
			else if (data.FunctionCode==FunctionCodes.MasterRequestForClass2Data)
			{
				outgoingREQ_UD2(data);
			}
			else if (data.FunctionCode==FunctionCodes.SlaveUserDataResponse)
			{
				outgoingRSP_UD(data);
			}
		}
		
		/// <summary>
		/// The CI value is stored but a short frame has no CI byte, so encodeShortFrame sends only
		/// C and A.
		/// </summary>
		private void outgoingREQ_UD1(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			outgoingFrameType = FrameTypes.ShortFrame;
			outgoingFieldC = this.masterC.GetC(data.DeviceAddress,CFieldControl.C_FieldDirections.Calling,CFieldControl.C_FieldFunction.REQ_UD1);
			outgoingFieldA = data.DeviceAddress;
			outgoingFieldCI = (byte)data.InfoCode;
			
			//Buffer telegram
			outgoingStream = encodeFrame(outgoingFrameType,outgoingFieldC,outgoingFieldA,outgoingFieldCI,new byte[0]);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			// true starts the receive timer, because a reply is expected.
			sendToLower(newMessage,true);
		}

		/// <summary>
		/// Same as outgoingREQ_UD1 except for the REQ_UD2 function in the C field.
		/// </summary>
		private void outgoingREQ_UD2(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			outgoingFrameType = FrameTypes.ShortFrame;
			outgoingFieldC = this.masterC.GetC(data.DeviceAddress,CFieldControl.C_FieldDirections.Calling,CFieldControl.C_FieldFunction.REQ_UD2);
			outgoingFieldA = data.DeviceAddress;
			outgoingFieldCI = (byte)data.InfoCode;
			
			//Buffer telegram
			outgoingStream = encodeFrame(outgoingFrameType,outgoingFieldC,outgoingFieldA,outgoingFieldCI,new byte[0]);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			sendToLower(newMessage,true);
		}

		/// <summary>
		/// Built as a short frame with the SND_NKE function, and the receive timer is started like
		/// a request.
		/// </summary>
		private void outgoingSND_NKE(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			outgoingFrameType = FrameTypes.ShortFrame;
			outgoingFieldC = this.masterC.GetC(data.DeviceAddress,CFieldControl.C_FieldDirections.Calling,CFieldControl.C_FieldFunction.SND_NKE);
			outgoingFieldA = data.DeviceAddress;
			outgoingFieldCI = (byte)data.InfoCode;
			
			//Buffer telegram
			outgoingStream = encodeFrame(outgoingFrameType,outgoingFieldC,outgoingFieldA,outgoingFieldCI,new byte[0]);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			sendToLower(newMessage,true);
		}

		/// <summary>
		/// A null or empty UserData gives a 9-byte control frame, and any data gives a long frame;
		/// a null is replaced on the caller's object so encodeFrame always gets an array.
		/// </summary>
		private void outgoingSND_UD(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			if (data.UserData==null)
			{
				outgoingFrameType = FrameTypes.ControlFrame;
				data.UserData = new byte[0];
			}
			else if (data.UserData.Length==0)
			{
				outgoingFrameType = FrameTypes.ControlFrame;
			}
			else
			{
				outgoingFrameType = FrameTypes.LongFrame;
			}
			outgoingFieldC = this.masterC.GetC(data.DeviceAddress,CFieldControl.C_FieldDirections.Calling,CFieldControl.C_FieldFunction.SND_UD);
			outgoingFieldA = data.DeviceAddress;
			outgoingFieldCI = (byte)data.InfoCode;
			
			//Buffer telegram
			outgoingStream = encodeFrame(outgoingFrameType,outgoingFieldC,outgoingFieldA,outgoingFieldCI,data.UserData);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			// Every CI other than SynchronizeAction starts the receive timer.
			sendToLower(newMessage,data.InfoCode!=InformationCodes.SynchronizeAction); //for this call there is no reply expected
		}

		/// <summary>
		/// Builds the one-byte ACK; the stored outgoing fields are zeroed, so a later incoming ACK
		/// would get address 0.
		/// </summary>
		private void outgoingSND_ACK(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			outgoingFrameType = FrameTypes.SingleCharacter;
			outgoingFieldC=0;
			outgoingFieldA=0;
			outgoingFieldCI=0;
			
			//Buffer telegram
			outgoingStream = encodeFrame(FrameTypes.SingleCharacter,0,0,0,new byte[0]);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			sendToLower(newMessage,false); //no reply should be received
		}

		/// <summary>
		/// Uses slaveC with the Reply direction, unlike the request paths that use masterC.
		/// </summary>
		private void outgoingRSP_UD(LayerDataAPP data)
		{
			//Translate to Telegram type and format
			if (data.UserData==null)
			{
				outgoingFrameType = FrameTypes.ControlFrame;
				data.UserData = new byte[0];
			}
			else if (data.UserData.Length==0)
			{
				outgoingFrameType = FrameTypes.ControlFrame;
			}
			else
			{
				outgoingFrameType = FrameTypes.LongFrame;
			}
			outgoingFieldC = this.slaveC.GetC(data.DeviceAddress,CFieldControl.C_FieldDirections.Reply,CFieldControl.C_FieldFunction.RSP_UD);
			outgoingFieldA = data.DeviceAddress;
			outgoingFieldCI = (byte)data.InfoCode;
			
			//Buffer telegram
			outgoingStream = encodeFrame(outgoingFrameType,outgoingFieldC,outgoingFieldA,outgoingFieldCI,data.UserData);
					
			//Call lower layer
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Outgoing);
			newMessage.LayerData = new LayerDataPHY(outgoingStream.ToArray());
			sendToLower(newMessage,false);	//no reply should be received
		}


		/// <summary>
		/// Stops the timer first, so a reply that arrives doesn't also get a timeout reported;
		/// FrameData must hold one whole frame.
		/// </summary>
		private void processIncomingMessages(ProtocolLayerMessage message)
		{
			LayerDataPHY data = message.LayerData as LayerDataPHY;
			timerTimeoutReceive.Change(Timeout.Infinite,Timeout.Infinite);
			incomingStream = new MemoryStream(data.FrameData,0,data.FrameData.Length);
			decodeIncomingStream(incomingStream);
		}

		/// <summary>
		/// Decodes the frame held in incomingStream. If decodeFrame throws, the FCB is not toggled
		/// and nothing goes upward.
		/// </summary>
		private void decodeIncomingStream(MemoryStream stream)
		{
			//decode physical telegram
			decodeFrame(incomingStream);

			// Runs only after a frame decodes without error; for an ACK the address is the one
			// last sent.
			masterC.ToggleFCB(incomingFieldA);

			//put data into object
			LayerDataDLL data = new LayerDataDLL();
			data.FrameType = incomingFrameType;
			data.FieldC = incomingFieldC;
			data.FieldA = incomingFieldA;
			data.FieldCI = incomingFieldCI;
			// The upper layer gets its own copy of the user data.
			data.UserData = new byte[this.replyUserData.Length];
			Array.Copy(this.replyUserData,data.UserData,data.UserData.Length);

			//send to upper level
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);
			newMessage.LayerData = data;
			sendToUpper(newMessage);

		}

		/// <summary>
		/// Traces and encodes one frame; a type outside the four cases returns an empty stream.
		/// </summary>
		private MemoryStream encodeFrame(FrameTypes frametype, byte C, byte A, byte CI, byte[] userData)
		{
			MemoryStream outStream = new MemoryStream();
			if (frametype==FrameTypes.SingleCharacter)
			{
				traceMessageLevel(3,layerName,string.Format("Frame={0} char={1:X2}",frametype.ToString(),ACK), DriverBase4.TraceDirections.trcInOut);
				outStream = new MemoryStream(encodeSingleCharacter());
			}
			else if (frametype == FrameTypes.ShortFrame)
			{
				// When bit 64 is set, bits 32 and 16 are traced as FCB and FCV, otherwise as ACD
				// and DFC.
				if ((C & 64)==64)
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5}",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A), DriverBase4.TraceDirections.trcInOut);}
				else
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5}",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A), DriverBase4.TraceDirections.trcInOut);}
				outStream = new MemoryStream(encodeShortFrame(C,A));
			}
			else if (frametype==FrameTypes.ControlFrame)
			{
				if ((C & 64)==64)
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5} CI={6}",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A,((InformationCodes)CI).ToString()), DriverBase4.TraceDirections.trcInOut);}
				else
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5} CI={6}",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A,((InformationCodes)CI).ToString()), DriverBase4.TraceDirections.trcInOut);}
				outStream = new MemoryStream(encodeControlFrame(C,A,CI));
			}
			else if (frametype==FrameTypes.LongFrame)
			{
				if ((C & 64)==64)
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5} CI={6} data=[{7}]({8})",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A,((InformationCodes)CI).ToString(),userData.Length,this.buildTraceMessageFormat(userData,0,userData.Length,"{0:X2}")), DriverBase4.TraceDirections.trcInOut);}
				else
					{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5} CI={6} data=[{7}]({8})",frametype.ToString(),(C & 64)==64?1:0,(C & 32)==32?1:0,(C & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(C).ToString(),A,((InformationCodes)CI).ToString(),userData.Length,this.buildTraceMessageFormat(userData,0,userData.Length,"{0:X2}")), DriverBase4.TraceDirections.trcInOut);}
				outStream = new MemoryStream(encodeLongFrame(C,A,CI,userData));
			}
			return outStream;
		}
		private byte[] encodeSingleCharacter()
		{
			return new byte[] {ACK}; 	
		}
		/// <summary>
		/// Layout is start, C, A, checksum, stop.
		/// </summary>
		private byte[] encodeShortFrame(byte C, byte A)
		{
			byte[] buffer = new byte[5];
			buffer[0] = SHORTSTART;
			buffer[1] = C;
			buffer[2] = A;
			// Checksum covers C and A only; for example C=0x5B and A=0xFE sum to 0x159, which
			// wraps to 0x59.
			buffer[3] = checkSum(buffer,1,2);
			buffer[4] = FRAMESTOP;
			return buffer; 	
		}
		private byte[] encodeControlFrame(byte C, byte A, byte CI)
		{
			byte[] buffer = new byte[9];
			buffer[0] = FRAMESTART;
			// Both length bytes are 3 because the frame carries exactly C, A and CI.
			buffer[1] = 3;
			buffer[2] = 3;
			buffer[3] = FRAMESTART;
			buffer[4] = C;
			buffer[5] = A;
			buffer[6] = CI;
			// Checksum covers indexes 4 to 6, that is C, A and CI.
			buffer[7] = checkSum(buffer,4,3);
			buffer[8] = FRAMESTOP;
			return buffer; 	
		}
		private byte[] encodeLongFrame(byte C, byte A, byte CI, byte[] data)
		{
			// Nine fixed bytes: start, two length bytes, start, C, A, CI, checksum and stop.
			byte[] buffer = new byte[data.Length + 9];
			buffer[0] = FRAMESTART;
			// The length byte counts C, A, CI and the data, and the cast keeps only the low 8 bits
			// of data.Length+3.
			buffer[1] = (byte)(data.Length+3);
			buffer[2] = (byte)(data.Length+3);
			buffer[3] = FRAMESTART;
			buffer[4] = C;
			buffer[5] = A;
			buffer[6] = CI;
			data.CopyTo(buffer,7);
			// With 4 data bytes L is 7, the buffer is 13 bytes, the checksum over indexes 4 to 10
			// goes to index 11 and FRAMESTOP to index 12.
			buffer[buffer.Length-2] = checkSum(buffer,4,data.Length+3);
			buffer[buffer.Length-1] = FRAMESTOP;
			return buffer; 	
		}

		/// <summary>
		/// At the end of the stream ReadByte returns -1, which casts to 0xFF; an empty stream
		/// therefore matches no start byte and throws.
		/// </summary>
		private void decodeFrame(MemoryStream stream)
		{
			byte startChar = (byte)stream.ReadByte();
			if (startChar==ACK) //single character mode
			{
				incomingFrameType = FrameTypes.SingleCharacter;
				// This makes masterC.ToggleFCB act on the device that was just addressed.
				incomingFieldA = outgoingFieldA; //for Single character the address must taken from the preceding outgoing message
				replyUserData = new byte[0];		
				traceMessageLevel(3,layerName,string.Format("Frame={0} char={1:X2}",incomingFrameType.ToString(),startChar), DriverBase4.TraceDirections.trcInOut);
			}
			else if (startChar==SHORTSTART) //short frame mode
			{
				decodeShortFrame(stream);
			}
			else if (startChar==FRAMESTART) //long frame mode
			{
				byte L1 = (byte)stream.ReadByte();
				// A length of 3 leaves room only for C, A and CI.
				if (L1 == 3)
				{
					decodeControlFrame(L1,stream);
				}
				else
				{
					decodeLongFrame(L1,stream);
				}
			}
			else //unkown frame start
			{
				throw new ApplicationException("Error unknown frame start (received:"+startChar.ToString("X2")+"h, expected one of: E5h,10h,68h)");
			}

		}
		/// <summary>
		/// Called after the start byte has been read. A stream that is too short leaves zeros in
		/// buffer and 0xFF from ReadByte, so one of the checks throws.
		/// </summary>
		private void decodeShortFrame(MemoryStream stream)
		{
			//frame type is SHORTFRAME
			incomingFrameType = FrameTypes.ShortFrame;

			byte[] buffer = new byte[2];
			stream.Read(buffer,0,buffer.Length);

			byte receivedCheckSum = (byte)stream.ReadByte();
			// The checksum is checked before the stop byte, so a damaged frame reports a checksum
			// error first.
			if (receivedCheckSum!=checkSum(buffer,0,2))
			{
				throw new ApplicationException("Error frame checksum error");
			}

			byte stopChar = (byte)stream.ReadByte();
			if (stopChar!=FRAMESTOP)
			{
				throw new ApplicationException("Error unknown frame stop character (received:"+stopChar.ToString("X2")+"h, expected:"+FRAMESTOP.ToString("X2")+"h)");
			}

			incomingFieldC = buffer[0];
			incomingFieldA = buffer[1];
			incomingFieldCI = 0; //no control information for Short Frame
			replyUserData = new byte[0]; //no user data for Short Frame
			if ((incomingFieldC & 64)==64)
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5}",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA), DriverBase4.TraceDirections.trcInOut);}
			else
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5}",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA), DriverBase4.TraceDirections.trcInOut);}
		}
		/// <summary>
		/// Called with L1 already read and equal to 3; L2 and the second start byte must match
		/// before the three fields are read.
		/// </summary>
		private void decodeControlFrame(byte L1,MemoryStream stream)
		{
			//frame type is CONTROLFRAME
			incomingFrameType = FrameTypes.ControlFrame;

			byte L2 = (byte)stream.ReadByte();
			if (L1!=L2)
			{
				throw new ApplicationException("Error frame length bytes are not equal (L1:"+L1.ToString("X2")+", L2:"+L2.ToString("X2")+")");
			}
			byte startChar = (byte)stream.ReadByte();
			if (startChar!=FRAMESTART)
			{
				throw new ApplicationException("Error frame second start byte wrong (received:"+startChar.ToString("X2")+"h, expected:"+FRAMESTART.ToString("X2")+"h)");
			}

			byte[] buffer = new byte[3];  // length of control info
			stream.Read(buffer,0,buffer.Length);

			byte receivedCheckSum = (byte)stream.ReadByte();
			if (receivedCheckSum!=checkSum(buffer,0,3))
			{
				throw new ApplicationException("Error frame checksum error");
			}

			byte stopChar = (byte)stream.ReadByte();
			if (stopChar!=FRAMESTOP)
			{
				throw new ApplicationException("Error unknown frame stop character (received:"+stopChar.ToString("X2")+"h, expected:"+FRAMESTOP.ToString("X2")+"h)");
			}

			incomingFieldC = buffer[0];
			incomingFieldA = buffer[1];
			incomingFieldCI = buffer[2];
			replyUserData = new byte[0]; //no user data for Control Frame
			if ((incomingFieldC & 64)==64)
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5} CI={6}",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA,((InformationCodes)incomingFieldCI).ToString()), DriverBase4.TraceDirections.trcInOut);}
			else
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5} CI={6}",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA,((InformationCodes)incomingFieldCI).ToString()), DriverBase4.TraceDirections.trcInOut);}
		}
		/// <summary>
		/// Called for any L1 other than 3; after L2 and the second start byte are checked, L1 bytes
		/// are read as C, A, CI and L1-3 data bytes.
		/// </summary>
		private void decodeLongFrame(byte L1,MemoryStream stream)
		{
			//frame type is LONGFRAME
			incomingFrameType = FrameTypes.LongFrame;

			byte L2 = (byte)stream.ReadByte();
			if (L1!=L2)
			{
				throw new ApplicationException("Error frame length bytes are not equal (L1:"+L1.ToString("X2")+", L2:"+L2.ToString("X2")+")");
			}
			byte startChar = (byte)stream.ReadByte();
			if (startChar!=FRAMESTART)
			{
				throw new ApplicationException("Error frame second start byte wrong (received:"+startChar.ToString("X2")+"h, expected:"+FRAMESTART.ToString("X2")+"h)");
			}

			// A length below 3 cannot hold C, A and CI.
			if (L1<3)
			{
				throw new ApplicationException("Error frame length too short (L1:"+L1.ToString("X2")+", minimum:03)");
			}

			byte[] buffer = new byte[L1];  
			stream.Read(buffer,0,buffer.Length);

			byte receivedCheckSum = (byte)stream.ReadByte();
			if (receivedCheckSum!=checkSum(buffer,0,L1))
			{
				throw new ApplicationException("Error frame checksum error");
			}

			byte stopChar = (byte)stream.ReadByte();
			if (stopChar!=FRAMESTOP)
			{
				throw new ApplicationException("Error unknown frame stop character (received:"+stopChar.ToString("X2")+"h, expected:"+FRAMESTOP.ToString("X2")+"h)");
			}

			incomingFieldC = buffer[0];
			incomingFieldA = buffer[1];
			incomingFieldCI = buffer[2];
			// With L1=7, buffer[3] to buffer[6] become four user data bytes.
			replyUserData = new byte[L1-3]; //length of control info
			Array.Copy(buffer,3,replyUserData,0,replyUserData.Length);

			if ((incomingFieldC & 64)==64)
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} FCB={2} FCV={3} f={4} Addr={5} CI={6} data=[{7}]({8})",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA,((InformationCodes)incomingFieldCI).ToString(),replyUserData.Length,this.buildTraceMessageFormat(replyUserData,0,replyUserData.Length,"{0:X2}")), DriverBase4.TraceDirections.trcInOut);}
			else
				{traceMessageLevel(3,layerName,string.Format("Frame={0} Dbit={1} ACD={2} DFC={3} f={4} Addr={5} CI={6} data=[{7}]({8})",incomingFrameType.ToString(),(incomingFieldC & 64)==64?1:0,(incomingFieldC & 32)==32?1:0,(incomingFieldC & 16)==16?1:0,MBusBitConverter.Get_C_Field_Function(incomingFieldC).ToString(),incomingFieldA,((InformationCodes)incomingFieldCI).ToString(),replyUserData.Length,this.buildTraceMessageFormat(replyUserData,0,replyUserData.Length,"{0:X2}")), DriverBase4.TraceDirections.trcInOut);}
		}


		/// <summary>
		/// Byte addition wraps modulo 256 in the default unchecked context; for example 0xF0 plus
		/// 0x20 gives 0x10.
		/// </summary>
		private byte checkSum(byte[] bytes, int start, int length)
		{
			byte checkSum = 0;
			for (int idx=start;idx<start+length;idx++) 
			{
				checkSum += bytes[idx];			
			}
			return checkSum;
		}
		/// <summary>
		/// Appends a chunk to receiveBuffer and reports whether the bytes so far form a whole
		/// frame, judged by the first byte.
		/// </summary>
		private bool receiveDataComplete(byte[] bytes)
		{
			bool isComplete = false;
			Array.Copy(bytes,0,receiveBuffer,receiveBufferIdx,bytes.Length);
			receiveBufferIdx += bytes.Length;

			// An ACK is complete after its first byte.
			if (receiveBuffer[0] == ACK)
			{
				isComplete = true;
			}
			else if (receiveBuffer[0] == SHORTSTART)
			{
				// A short frame is complete once five bytes are present and FRAMESTOP is at index
				// 4.
				if (receiveBufferIdx>4)
				{
					if (receiveBuffer[4] == FRAMESTOP)
					{
						isComplete = true;				
					}
				}
			}
			else if (receiveBuffer[0] == FRAMESTART)
			{
				if (receiveBufferIdx>8)
				{
					// A control frame needs at least nine bytes with a length of 3 and FRAMESTOP
					// at index 8.
					if (receiveBuffer[1] == 3 && receiveBuffer[8] == FRAMESTOP) //control frame
					{
						isComplete = true;				
					}
					else if (receiveBufferIdx>=receiveBuffer[1]+6 && receiveBuffer[receiveBuffer[1]+6-1] == FRAMESTOP)//longframe
					{
						isComplete = true;				
					}
				}			
			}
			if (isComplete == true)
			{
				traceMessageLevel(3,layerName,"DLL: "+this.buildTraceMessageFormat(receiveBuffer,0,receiveBufferIdx,"{0:X2}"), DriverBase4.TraceDirections.trcIn);
			}
			return isComplete;

		}


		/// <summary>
		/// Runs on a thread pool thread when the one-shot timer runs out and reports the timeout
		/// upward as an InternalUp message.
		/// </summary>
		private void timerTimeoutReceiveCallback(object obj)
		{
			ProtocolLayerMessage newMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.InternalUp,ProtocolLayerMessage.MessageKinds.Timeout,string.Format("Receive timeout occured in data link layer (timeout={0}ms)",receiveTimeout));
			sendToUpper(newMessage);	
		}

		//layer communication
		//-------------------
		private void sendToLower(ProtocolLayerMessage message,bool withTimeout)
		{
			LowerLayer.ReceiveMessage(message);
			if (message.MessageType==ProtocolLayerMessage.MessageTypes.Outgoing)
			{
				if (withTimeout)
				{
					timerTimeoutReceive.Change(this.receiveTimeout,Timeout.Infinite);
				}
			}
		}
		private void sendToUpper(ProtocolLayerMessage message)
		{
			UpperLayer.ReceiveMessage(message);
		}
	}
}
