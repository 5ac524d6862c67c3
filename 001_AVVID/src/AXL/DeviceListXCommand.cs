using System;
using System.Collections;
using System.IO;
using System.Xml;
using Shared.Net;

namespace AVVID.AXL
{
	public class DeviceListXItem
	{
		public string name;
		public string ip;
	}

	/// <summary>
	/// Version 4 device list with IP addresses, from the call manager's devicelistx.asp report.
	/// </summary>
	public class DeviceListXCommand
	{
		/// <summary>
		/// The report's XML; with getChanged only the devices whose address changed since the last
		/// report.
		/// </summary>
		public string deviceListXCommand(bool getChanged, string callManagerIP, string userName, string password, TimeSpan waitTime, int retryNumber)
		{
			string url = string.Format("http://{0}/CCMAdmin/reports/devicelistx.asp{1}", callManagerIP, getChanged ? "?GetChanged=1" : "");
			return Http.httpGet(url, userName, password, waitTime, retryNumber);
		}

		public static DeviceListXItem[] parseResponse(string response)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(new StringReader(response));

			ArrayList items = new ArrayList();
			foreach (XmlElement device in doc.SelectNodes("//Device"))
			{
				DeviceListXItem item = new DeviceListXItem();
				item.name = device.GetAttribute("Name");
				item.ip = device.GetAttribute("IpAddress");
				items.Add(item);
			}
			return (DeviceListXItem[])items.ToArray(typeof(DeviceListXItem));
		}
	}
}
