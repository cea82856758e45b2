using System;
using System.Threading;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
	{
	/// <summary>
	/// Base reply. A caller blocks in WaitForDone until the receiving side calls SignalDone; Clear
	/// resets the event, so call it before reusing an instance.
	/// </summary>
	public abstract class MBusResponse
		{
		public enum ResponseKinds
			{
			Unknown,
			NormalResponse,
			Error,
			Warning,
			Timeout
			} // end of enum ResponseKinds

		public Exception DriverException { get; set; }
		public ResponseKinds ResponseKind { get; set; }
		public int DeviceAddress { get; set; }

		private AutoResetEvent doneEvent;

		/// <summary>
		/// Taken by Clear and by the driver while it sets and signals responses. One answer may
		/// signal several responses; a request that clears its response then waits until that is
		/// done, so a signal meant for the request before it is reset and not taken as its own.
		/// </summary>
		internal static readonly object SignalLock = new object();

		public MBusResponse()
			{
			// Created before Clear because Clear resets this event.
			doneEvent = new AutoResetEvent(false);

			Clear();
			}

		public void SignalDone()
			{
			doneEvent.Set();
			}

		/// <summary>
		/// A negative timeout waits with no limit. Otherwise the wait ends after the given
		/// milliseconds, and nothing reports whether it ended by timeout or by signal.
		/// </summary>
		public void WaitForDone(int generalTimeout)
			{
			if (generalTimeout < 0)
				{
				doneEvent.WaitOne();

				return;
				}

			doneEvent.WaitOne(generalTimeout);
			}

		public virtual void Clear()
			{
			lock (SignalLock)
				{
				doneEvent.Reset();

				ResponseKind = ResponseKinds.Unknown;
				DriverException = null;
				// -1 marks that no meter address has been set yet; real addresses fit in 0 to 255.
				DeviceAddress = -1;
				}
			}
		} // end of class MBusResponse


	public class MBusResponse_ACK : MBusResponse
		{
		public MBusResponse_ACK()
			: base()
			{
			// Calls Clear a second time after the base constructor; this has no further effect
			// here.
			Clear();
			}
		} // end of class MBusResponse_ACK


	public class MBusResponse_ERROR : MBusResponse
		{
		public byte[] Bytes;

		public MBusResponse_ERROR()
			: base()
			{
			Clear();
			}


		/// <summary>
		/// Resets Bytes to an empty array, never null.
		/// </summary>
		public override void Clear()
			{
			Bytes = new byte[0];

			base.Clear();
			}
		} // end of class MBusResponse_ERROR


	public class MBusResponse_RSPUD : MBusResponse
		{
		public MBusDataRSPUD DataRSPUD  { get; set; }

        public MBusResponse_RSPUD()
			: base()
			{
			Clear();
			}


		public override void Clear()
			{
			base.Clear();

			DataRSPUD = null;
			}
		} // end of class MBusResponse_RSPUD


	public class MBusResponse_ALARM : MBusResponse
		{
		public byte Alarm { get; set; }

		public MBusResponse_ALARM()
			: base()
			{
			Clear();
			}


		public override void Clear()
			{
			Alarm = 0;

			base.Clear();
			}
		} // end of class MBusResponse_ALARM


	public class MBusResponse_SLSEL : MBusResponse
		{
		public MBusDataSLSEL SlaveSel { get; set; }

		public MBusResponse_SLSEL()
			: base()
			{
			Clear();
			}


		public override void Clear()
			{
			base.Clear();

			SlaveSel = null;
			}
		} // end of class MBusResponse_SLSEL
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
