/*
 * Holds one application-layer request (a function code, an information code and a device address)
 * on top of DriverData; the second constructor sets all three.
 */
using System.IO.Ports;

namespace Ralvenor.Drivers.DriverMBus.Models.Layer
	{
	public class LayerDataAPP : DriverData
		{
		private FunctionCodes functionCode;
		/// <summary>
		/// The empty constructor leaves this at Unknown, while functionCode and deviceAddress keep
		/// their zero defaults.
		/// </summary>
		private InformationCodes infoCode = InformationCodes.Unknown;
		private byte deviceAddress;

		public LayerDataAPP():base()
			{
			}

		public LayerDataAPP(FunctionCodes functionCode, InformationCodes infoCode, byte deviceAddress)
			{
			this.functionCode = functionCode;
			this.infoCode = infoCode;
			this.deviceAddress = deviceAddress;
			}

		public FunctionCodes FunctionCode
			{
			get { return functionCode; }
			set { functionCode = value; }
			}

		public InformationCodes InfoCode
			{
			get { return infoCode; }
			set { infoCode = value; }
			}

		public byte DeviceAddress
			{
			get { return deviceAddress; }
			set { deviceAddress = value; }
			}
		} // end of class LayerDataAPP
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.Layer
