/*
 * Turns a parsed RSP-UD response into an indented XML string with a root element rsp_ud. The root
 * holds a header element whose seven attributes come from rspud.Header, then a vdblocks element.
 * The vdblocks element holds one vdb element for each entry of rspud.DataBlocks, in list order.
 * The whole tree is built in memory first and serialized only at the end.
 */
using System;
using System.Linq;
using System.Xml;
using Ralvenor.Drivers.DriverMBus.Models.MBus;

namespace Ralvenor.Drivers.DriverMBus
{
    /// <summary>
    /// Return the RSP-UD as xml
    /// </summary>
    public class DriverMBusXml
    {
        /// <summary>
        /// Convert the data block to xml
        /// </summary>
        /// <param name="rspud"></param>
        /// <returns></returns>
        public static string RspUdToXml(Models.MBus.MBusDataRSPUD rspud)
        {
            XmlDocument doc = new XmlDocument();

            XmlNode nodeRspud = doc.CreateNode(XmlNodeType.Element, "rsp_ud", default(string));
            doc.AppendChild(nodeRspud);

            // header
            XmlNode nodeHeader = doc.CreateNode(XmlNodeType.Element, "header", default(string));

            // Numeric header fields are written with ToString, and string fields are copied as
            // they are.
            XmlAttribute attribute = doc.CreateAttribute("deviceidentifier");
            attribute.Value = rspud.Header.IdentificationNumber;
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("manuidentifier");
            attribute.Value = rspud.Header.ManufacturerIdentification;
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("devicetype");
            attribute.Value = rspud.Header.DeviceType;
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("version");
            attribute.Value = rspud.Header.Version.ToString();
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("accessnumber");
            attribute.Value = rspud.Header.AccessNumber.ToString();
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("status");
            attribute.Value = rspud.Header.Status.ToString();
            nodeHeader.Attributes.Append(attribute);

            attribute = doc.CreateAttribute("signature");
            attribute.Value = rspud.Header.Signature.ToString();
            nodeHeader.Attributes.Append(attribute);

            // The header is appended after its attributes are set, so it comes before vdblocks
            // under the root.
            nodeRspud.AppendChild(nodeHeader);

            // vdblocks
            XmlNode nodeVdBlocks = doc.CreateNode(XmlNodeType.Element, "vdblocks", default(string));
            // If DataBlocks is empty, vdblocks is still written, as an element with no children.
            nodeRspud.AppendChild(nodeVdBlocks);

            // vdb: one for each data block, with its dib, vib and val
            foreach (MBusData_VDB vdb in rspud.DataBlocks)
            {
                XmlNode nodeVdb = doc.CreateNode(XmlNodeType.Element, "vdb", default(string));
                nodeVdBlocks.AppendChild(nodeVdb);

                // Reusing nodeHeader here leaves the header element already appended to the root
                // unchanged.
                nodeHeader = doc.CreateNode(XmlNodeType.Element, "dib", default(string));
                nodeHeader.InnerText = vdb.DIB.DataType.ToString();
                nodeVdb.AppendChild(nodeHeader);

                nodeHeader = doc.CreateNode(XmlNodeType.Element, "vib", default(string));
                // A data block without a VIB gets an empty vib element, so every vdb keeps its
                // three children.
                nodeHeader.InnerText = vdb.VIB == null ? "" : vdb.VIB.VIF;
                nodeVdb.AppendChild(nodeHeader);

                nodeHeader = doc.CreateNode(XmlNodeType.Element, "val", default(string));
                nodeHeader.InnerText = vdb.UD_DataValue;
                nodeVdb.AppendChild(nodeHeader);
            }

            // The document has no XML declaration node, so the output begins directly with rsp_ud.
            using (var stringWriter = new System.IO.StringWriter())
            using (var xmlWriter = new XmlTextWriter(stringWriter))
            {
                xmlWriter.Formatting = Formatting.Indented;
                doc.WriteTo(xmlWriter);

                // Flushing pushes any output still held by the XML writer into the StringWriter
                // before it is read.
                xmlWriter.Flush();
                return stringWriter.ToString();
            }
        }
    }
}
