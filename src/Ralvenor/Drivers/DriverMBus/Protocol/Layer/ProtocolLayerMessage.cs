using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.Drivers.DriverMBus.Models;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer
{
    /// <summary>
    /// Protocol layer message class can carry all kind data between layers
    /// </summary>
    public class ProtocolLayerMessage : EventArgs
    {
        /// <summary>
        /// List of all message kind types
        /// </summary>
        public enum MessageKinds
        {
            /// <summary>
            /// Normal protocol data   
            /// </summary>
            ProtocolData,
            
            /// <summary>
            /// Processing error, message string includes the error text
            /// </summary>
            Error,
            
            /// <summary>
            /// Warning message, message string includes the warning text
            /// </summary>
            Warning,
            
            /// <summary>
            /// Timeout  
            /// </summary>
            Timeout
        };
       
        /// <summary>
        /// List of all message type types
        /// </summary>
        public enum MessageTypes
        {
            /// <summary>
            /// Type not specified  
            /// </summary>
            Unknown,
            
            /// <summary>
            /// Outgoing message
            /// </summary>
            Outgoing,
            
            /// <summary>
            /// Incoming message
            /// </summary>
            Incoming,

            /// <summary>
            /// Internal message to phy or dll layer (from upper layer)
            /// </summary>
            InternalDown,

            /// <summary>
            /// Internal message from upper layer (from phy or dll layer)
            /// </summary>
            InternalUp
        };

        /// <summary>
        /// Message info is used always but not necessarily
        /// </summary>
        private string messageInfo = "";

        /// <summary>
        /// Protocol layers exchange messages with each others
        /// </summary>
        private MessageTypes messageType;

        /// <summary>
        /// The message kind
        /// </summary>
        private MessageKinds messageKind;

        /// <summary>
        /// Layer data entry
        /// </summary>
        private DriverData layerData;

        /// <summary>
        /// Standard constructor
        /// </summary>
        public ProtocolLayerMessage()
        {
        }

        /// <summary>
        /// Constructor with message type
        /// </summary>
        /// <param name="messageType">Message type</param>
        public ProtocolLayerMessage(MessageTypes messageType)
        {
            // The kind keeps its default, the first enum member ProtocolData, and the info stays
            // an empty string.
            this.messageType = messageType;
        }

        /// <summary>
        /// Constructor with all parameters
        /// </summary>
        /// <param name="messageType">Message type</param>
        /// <param name="messageKind">Message kind</param>
        /// <param name="messageInfo">Message info</param>
        public ProtocolLayerMessage(
            MessageTypes messageType,
            MessageKinds messageKind,
            string messageInfo)
        {
            // This is the only constructor that sets the kind explicitly; the others leave it as
            // ProtocolData.
            this.messageType = messageType;
            this.messageKind = messageKind;
            // A null passed here replaces the empty-string default, so readers of MessageInfo may
            // see null.
            this.messageInfo = messageInfo;
        }

        /// <summary>
        /// Property for Layer data used internally between layers
        /// </summary>
        /// <value>The layers data.</value>
        public DriverData LayerData
        {
            // Null unless set; the error path in the layer loop always sets it so that it carries
            // the exception.
            get { return layerData; }
            set { layerData = value; }
        }

        /// <summary>
        /// Property for message type
        /// </summary>
        /// <value>The type of the message.</value>
        public MessageTypes MessageType
        {
            // Defaults to Unknown when the parameterless constructor is used.
            get { return messageType; }
            set { messageType = value; }
        }

        /// <summary>
        /// Property for message kind
        /// </summary>
        /// <value>The kind of the message.</value>
        public MessageKinds MessageKind
        {
            get { return messageKind; }
            set { messageKind = value; }
        }

        /// <summary>
        /// Property for message string 
        /// </summary>
        /// <value>The info of the message.</value>
        public string MessageInfo
        {
            // Free text whose meaning depends on the kind, such as error or warning text.
            get { return messageInfo; }
            set { messageInfo = value; }
        }
    }
}
