using System;
using System.Collections;
using AVVID.AXL;
using AVVID.AXLManager;
using AVVID.PhoneControl;
using Shared.DataStructures;
using Shared.Logging;

namespace AVVIDExample
{
	/// <summary>
	/// The library as a caller uses it, against a CUCM 5+ call manager: RIS gives the device's
	/// address, the phone is told to open a URL, then the device is soft-reset.
	/// Arguments: call manager, AXL user, AXL password, device name, phone user, phone password, URL.
	/// </summary>
	public class AVVIDExample
	{
		static void Main(string[] args)
		{
			// The library's errors, such as the call manager's refusal, on the console.
			System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
			Logger logger = new TraceLogger { SeverityThreshold = LogSeverity.Error };
			AXLContext axlContext = new AXLContext(new string[] { args[0] }, args[1], args[2], logger, true, false, false, null);
			try
			{
				foreach (CMDevice device in SelectCMDeviceManager.Instance.GetChangedDevices(axlContext, new ArrayList { args[3] }, true))
				{
					Console.WriteLine("{0}: {1} ({2})", device.name, device.ip, device.status);
					AsyncResults results = new AsyncResults();
					PhoneUtils.sendURL(args[6], args[4], args[5], device.ip, new TimeSpan(0, 0, 30), 1, results);
					results.join(1, new TimeSpan(0, 0, 31));
					Console.WriteLine(results.succeeded == 1 ? "Sent " + args[6] : "Not sent: " + (results.exceptions.items.Count > 0 ? results.exceptions.items[0] : "timed out"));
				}
				Console.WriteLine(new DoDeviceResetCommand(axlContext, args[3], false).send());
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
	}
}
