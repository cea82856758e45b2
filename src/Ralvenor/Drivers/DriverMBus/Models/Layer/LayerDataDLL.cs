/*
 * Holds one frame's type, its C, A and CI bytes, and its user data; the constructor stores the
 * user data in the inherited UserData rather than in a field of its own.
 */
using System.IO.Ports;

using Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std;

namespace Ralvenor.Drivers.DriverMBus.Models.Layer
	{
	public class LayerDataDLL : DriverData
		{
		private ProtocolLayerStdDLL.FrameTypes frameType;
		/// <summary>
		/// Kept as one raw byte; nothing here splits out its direction, function or flag bits.
		/// </summary>
		private byte fieldC;
		private byte fieldA;
		private byte fieldCI;

		public LayerDataDLL():base()
			{
			}

		public LayerDataDLL(ProtocolLayerStdDLL.FrameTypes frameType, byte fieldC, byte fieldA, byte fieldCI, byte[] userData)
			{
			this.frameType = frameType;
			this.fieldC = fieldC;
			this.fieldA = fieldA;
			this.fieldCI = fieldCI;
			this.UserData = userData;
			}

		public ProtocolLayerStdDLL.FrameTypes FrameType
			{
			get { return frameType; }
			set { frameType = value; }
			}

		public byte FieldC
			{
			get { return fieldC; }
			set { fieldC = value; }
			}

		public byte FieldA
			{
			get { return fieldA; }
			set { fieldA = value; }
			}

		public byte FieldCI
			{
			get { return fieldCI; }
			set { fieldCI = value; }
			}
		} // end of class LayerDataDLL
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.Layer
