/*
 * Holds the fields of the header that MBusDataRSPUD.Header carries: identification and
 * manufacturer strings, version, device type, access number, status and signature.
 */
using System;

using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusData_HD
		{
		/// <summary>
		/// The three strings start as string.Empty, so a header that was never filled reads as
		/// empty text rather than null.
		/// </summary>
		private string identificationNumber = string.Empty;
		private string manufacturerIdentification = string.Empty;
		/// <summary>
		/// Version and accessNumber start at 0, and status and signature at their enum's zero
		/// value, until set.
		/// </summary>
		private byte version;
		private string deviceType = string.Empty;
		private byte accessNumber;
		private Telegram_DH.DHStates status;
		private Telegram_DH.Signatures signature;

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

		public byte Version
			{
			get { return version; }
			set { version = value; }
			}

		public string DeviceType
			{
			get { return deviceType; }
			set { deviceType = value; }
			}

		public byte AccessNumber
			{
			get { return accessNumber; }
			set { accessNumber = value; }
			}

		public Telegram_DH.DHStates Status
			{
			get { return status; }
			set { status = value; }
			}

		public Telegram_DH.Signatures Signature
			{
			get { return signature; }
			set { signature = value; }
			}
		} // end of class MBusData_HD
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
