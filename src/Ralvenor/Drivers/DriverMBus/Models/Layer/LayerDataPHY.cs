using System.IO.Ports;

namespace Ralvenor.Drivers.DriverMBus.Models.Layer
	{
	/// <summary>
	/// Raw frame bytes; FrameData is another name for the base UserData, not a separate buffer.
	/// </summary>
	public class LayerDataPHY : DriverData
		{
		public LayerDataPHY():base()
			{
			}

		public LayerDataPHY(byte[] frameData)
			{
			this.UserData = frameData;
			}

		public byte[] FrameData
			{
			get { return UserData; }
			set { UserData = value; }
			}
		} // end of class LayerDataPHY
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.Layer
