namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	/// <summary>
	/// Wraps the data for one outgoing request; Data is null until given.
	/// </summary>
	public class MBusRequest
		{
		public MBusData Data  { get; set; }


		public MBusRequest()
			{
			Clear();
			}

		public MBusRequest(MBusData data)
			{
			Clear();
			Data = data;
			}

		/// <summary>
		/// Virtual so subclasses can reset their own fields as well.
		/// </summary>
		public virtual void Clear()
			{
			Data = null;
			}
		} // end of class MBusRequest
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
