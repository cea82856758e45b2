/*
 * Sits between the data link layer and the layer above. It passes every message through unchanged
 * in its direction, and only traces an incoming SND_UD to ADDR_SECONDARY with the
 * SelectionOfSlaves CI.
 */
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.Layer;
using Ralvenor.Drivers.DriverMBus.Converter;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std
{
	public class ProtocolLayerStdNWK : ProtocolLayer
	{
		public ProtocolLayerStdNWK(string name) : base (name)
		{
		}

		/// <summary>
		/// InternalUp and Incoming go up; every other type, including Outgoing, goes down.
		/// </summary>
		protected override void processMessage(ProtocolLayerMessage message)
		{
			//Internal message, send directly to upper layer
			if (message.MessageType==ProtocolLayerMessage.MessageTypes.InternalUp)
			{
				UpperLayer.ReceiveMessage(message);
			}
				//Message from lower layer, send directly to upper layer
			else if (message.MessageType==ProtocolLayerMessage.MessageTypes.Incoming)
			{
				LayerDataDLL response = message.LayerData as LayerDataDLL;
				// A single-character frame is skipped here, because it carries no real C, A or CI.
				if (response.FrameType != ProtocolLayerStdDLL.FrameTypes.SingleCharacter)
				{
					if (MBusBitConverter.Get_C_Field_Function(response.FieldC )==CFieldControl.C_FieldFunction.SND_UD && response.FieldA == DriverMBus.ADDR_SECONDARY && response.FieldCI == (byte)InformationCodes.SelectionOfSlaves)
					{
						//Reserved device address is used to address devices by secondary address
						traceMessageLevel(3,layerName,"Secondary addressing (address 253) request received", DriverBase4.TraceDirections.trcIn);
					}
				}
				UpperLayer.ReceiveMessage(message);
			}
				//Message from upper layer, send directly to lower layer
			else
			{
				LowerLayer.ReceiveMessage(message);
			}
		}
	}
}
