using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Protocol.Layer;
using Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Stack
{
    /// <summary>
    /// Class to create and control stack from user layers 
    /// </summary>
    public class ProtocolStack
    {
        /// <summary>
        /// Types of protocol stacks
        /// </summary>
        public enum StackTypes
        {
            /// <summary>
            /// Standard is the only stack type CreateStack builds; for any other value the stack
            /// stays empty.
            /// </summary>
            Standard
        }

        /// <summary>
        /// Pointer to top protocol layer
        /// </summary>
        private ProtocolLayer topLayer;

        /// <summary>
        /// Property for top protocol layer
        /// </summary>
        public ProtocolLayer TopLayer
        {
            get { return this.topLayer; }
            set { this.topLayer = value; }
        }

        /// <summary>
        /// Pointer to bottom protocol layer
        /// </summary>
        private ProtocolLayer bottomLayer;

        /// <summary>
        /// Property for bottom protocol layer
        /// </summary>
        public ProtocolLayer BottomLayer
        {
            get { return this.bottomLayer; }
            set { this.bottomLayer = value; }
        }

        /// <summary>
        /// Type of the created stack
        /// </summary>
        private StackTypes stackType;

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ProtocolStack()
        {
            this.topLayer = null;
            this.bottomLayer = null;
        }

        /// <summary>
        /// Create stack with default values
        /// Put all created layers together and set the pointer to the top, middle adn bottom layers 
        /// </summary>
        public void CreateStack(StackTypes stackType)
        {
            this.stackType = stackType;

            if (stackType == StackTypes.Standard)
            {
                /// Standard setup with 4 layers
                ProtocolLayerStdAPP std4top = new ProtocolLayerStdAPP("APP");
                ProtocolLayerStdNWK std4upper = new ProtocolLayerStdNWK("NWK");


                ProtocolLayerStdDLL std4middle = new ProtocolLayerStdDLL("DLL");
                ProtocolLayerStdPHY std4bottom = new ProtocolLayerStdPHY("PHY");

                // APP is the top layer and PHY the bottom; the layers are linked by LowerLayer
                // from top to bottom and UpperLayer from bottom to top.
                this.topLayer = std4top;

                std4top.LowerLayer = std4upper;
                std4upper.UpperLayer = std4top;

                std4upper.LowerLayer = std4middle;
                std4middle.UpperLayer = std4upper;

                std4middle.LowerLayer = std4bottom;
                // This repeats the assignment two lines up and does not change the links.
                std4middle.UpperLayer = std4upper;

                std4bottom.UpperLayer = std4middle;

                this.bottomLayer = std4bottom;

                // Layers are started top-down along LowerLayer, so every layer linked below the
                // top is started.
                ProtocolLayer layer = this.topLayer;
                while (layer != null)
                {
                    layer.Start();

                    layer = layer.LowerLayer;
                }
            }
        }

        /// <summary>
        /// Set parameter al layers simultaneously
        /// </summary>
        /// <param name="parameterType">Parameter type</param>
        /// <param name="parameterValue">Parameter value</param>
        public void SetLayerParameter(ProtocolLayer.Parameters parameterType, object parameterValue)
        {
            ProtocolLayer layer = this.topLayer;
            while (layer != null)
            {
                // Layers that do not implement IMBusLayerSetup are skipped without error.
                IMBusLayerSetup layerSetup = layer as IMBusLayerSetup;

                if (layerSetup != null)
                {
                    layerSetup.Set(parameterType, parameterValue);
                }

                layer = layer.LowerLayer;
            }
        }

        /// <summary>
        /// Stop all layers of the stack
        /// </summary>
        public void RemoveStack()
        {
            // RemoveStack stops the layers top-down, and each stop can take up to the 2000 ms join
            // per layer; the stored top and bottom layers are kept.
            ProtocolLayer layer = this.topLayer;
            while (layer != null)
            {
                layer.Stop();

                layer = layer.LowerLayer;
            }
        }
    }
}
