/*
 * Describes a slave selection: the constructor fixes the address and command and starts every
 * identifying field empty, leaving callers to set them through the properties.
 */
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusDataSLSEL : MBusData
		{
		private string identificationNumber;
		private string manufacturerIdentification;
		private byte generation;
		private string device;
		private string fabricationNumber;

		public MBusDataSLSEL()
			: base()
			{
			// ADDR_SECONDARY is also the address whose FCB bits CFieldControl.ToggleFCB sets after
			// any SND_NKE to a non-broadcast address.
			this.DeviceAddress = DriverMBus.ADDR_SECONDARY;
			this.Command = MBusCommands.SelectionOfSlaves;
			// Strings start as empty, not null, and Generation starts as 0.
			this.IdentificationNumber = "";
			this.ManufacturerIdentification = "";
			this.Generation = 0;
			this.Device = "";
			this.FabricationNumber = "";
			}

		public string IdentificationNumber
			{
			get { return identificationNumber; }
			set { identificationNumber = value; }
			}

		public string ManufacturerIdentification
			{
			get { return manufacturerIdentification; }
			set { manufacturerIdentification = value; }
			}

		public byte Generation
			{
			get { return generation; }
			set { generation = value; }
			}

		public string Device
			{
			get { return device; }
			set { device = value; }
			}

		public string FabricationNumber
			{
			get { return fabricationNumber; }
			set { fabricationNumber = value; }
			}
		} // end of class MBusDataSLSEL
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
