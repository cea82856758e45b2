using System;
using System.Collections;
using System.Collections.Generic;

using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
	/// <summary>
	/// MBus request event handler delegate
	/// </summary>
	public delegate void MBusRequestDelegate(Object sender, MBusRequestEventArgs e);

	/// <summary>
	/// MBus Driver access for managing and interfacing to the MBus Protocol stack
	/// </summary>
	public interface IMbusDriver
	{
		/// <summary>
		/// Gets the stack.
		/// </summary>
		ProtocolStack Stack { get; }

		/// <summary>
		/// Occurs when [mbus request handler].
		/// </summary>
		event MBusRequestDelegate MBusRequestHandler;

		IMBusSerialPort SerialPort { get; }

		void SendACK();

		/// <summary>
		/// Methods returning MBusResponse_ACK hand back the slave's acknowledgement. The void
		/// methods give the caller nothing to check.
		/// </summary>
		MBusResponse_ACK SlaveInitialization(int address);

		void SlaveSynchronization(int address);

		MBusResponse_ACK SlaveSelection(MBusDataSLSEL mbusSlaveSelection);

		MBusResponse_RSPUD RequestUserData2(int address);

		MBusResponse_ACK MasterSendToSlave(MBusDataRSPUD mbusRSPUD);

		/// <summary>
		/// User data 1 returns an alarm response, not the RSP_UD that RequestUserData2 returns.
		/// </summary>
		MBusResponse_ALARM RequestUserData1(int address);

		MBusResponse_ACK ApplicationReset(int address, ApplicationResetCodes resetCode);

		MBusResponse_ACK SetBaudrate(int address, int baudrate);

		void ReportError(int address, ApplicationErrorCodes errorCode);

		void ReportAlarm(int address, byte alarmCode);

		/// <summary>
		/// Takes the same MBusDataRSPUD type as MasterSendToSlave but returns no acknowledgement.
		/// </summary>
		void ResponseUserData2(MBusDataRSPUD mbusRSPUD);

	}
}
