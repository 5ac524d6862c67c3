using System;
using System.Collections;
using System.IO;
using System.Xml;
using Shared.Setup;

namespace AVVID.AXL
{
	/// <summary>
	/// One line of a CME phone: its directory number, the ephone-dn tag and the button.
	/// </summary>
	public class ISLine
	{
		public string dNOrPattern;
		public int extId;
		public int lineId;
	}

	/// <summary>
	/// A CME phone (ephone). CME has no GUIDs: pkid is made from the ephone tag, deviceId.
	/// </summary>
	public class ISDevice
	{
		public Guid pkid;
		public int deviceId;
		public string name;
		public string description;
		public string model;
		public string ip;
		public ISLine[] line;
	}

	/// <summary>
	/// CME command that lists every ephone with its lines, as ISExecCliLineRem is sent.
	/// </summary>
	public class ISgetDevice : AXLCommand
	{
		public ISgetDevice(AXLContext axlContext)
		{
			axlContext_ = axlContext;
		}

		public override string ToString()
		{
			StringWriter s = new StringWriter();
			XmlTextWriter axl = new XmlTextWriter(s);
			axl.Formatting = Formatting.None;
			axl.WriteStartElement("axl");
			axl.WriteAttributeString("xsi:type","request");
			axl.WriteAttributeString("xmlns","http://www.cisco.com/AXL/1.0");
			axl.WriteAttributeString("xsi:schemaLocation", "http://www.cisco.com/AXL/1.0 http://gkar.cisco.com/schema/axlsoap.xsd");
			axl.WriteStartElement("request");
			axl.WriteAttributeString("xsi:type","ISgetDevice");
			axl.WriteStartElement("ISgetDevice");
			axl.WriteStartElement("ISDevName");
			axl.WriteRaw("all");
			axl.WriteEndElement();
			axl.WriteEndElement();
			axl.WriteEndElement();
			axl.WriteEndElement();
			return s.ToString();
		}

		/// <summary>
		/// Reads each ISDevice of the answer, with its ISKeyDN lines.
		/// </summary>
		public static ISDevice[] parseResponse(string response)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(new StringReader(response));

			ArrayList devices = new ArrayList();
			foreach (XmlNode node in doc.SelectNodes("//ISDevice"))
			{
				ISDevice device = new ISDevice();
				device.deviceId = XmlUtils.getChildNodeInnerInt(node, "ISDevID", 0);
				device.pkid = new Guid(device.deviceId, 0, 0, new byte[8]);
				device.name = XmlUtils.getChildNodeInnerText(node, "ISDevName", "");
				device.description = XmlUtils.getChildNodeInnerText(node, "ISDevDesc", "");
				device.model = XmlUtils.getChildNodeInnerText(node, "ISDevType", "");
				device.ip = XmlUtils.getChildNodeInnerText(node, "ISDevIP", "UNKNOWN");

				ArrayList lines = new ArrayList();
				foreach (XmlNode lineNode in node.SelectNodes("ISKeyDN"))
				{
					ISLine line = new ISLine();
					line.lineId = XmlUtils.getChildNodeInnerInt(lineNode, "ISKeyID", 0);
					line.extId = XmlUtils.getChildNodeInnerInt(lineNode, "ISDNID", 0);
					line.dNOrPattern = XmlUtils.getChildNodeInnerText(lineNode, "ISDN", "");
					lines.Add(line);
				}
				device.line = (ISLine[])lines.ToArray(typeof(ISLine));
				devices.Add(device);
			}
			return (ISDevice[])devices.ToArray(typeof(ISDevice));
		}
	}
}
