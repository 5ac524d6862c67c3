using System;
using Shared.Logging;

namespace AVVID.AXL
{
	public class DeviceNPM
	{
		public Guid fkNumPlan = Guid.Empty;
		public Guid fkDevice = Guid.Empty;
		public int numPlanIndex = 0;
		public int ctiID = 0;
		public int ringSetting = 0;
		public string display = "";
		public string label = "";
		public Guid pkid = Guid.Empty;

		public DeviceNPM()
		{
		}

		public DeviceNPM(Guid id, Guid np, Guid d, int npi, int cti, int r, string disp, string l)
		{
			pkid = id;
			fkNumPlan = np;
			fkDevice = d;
			numPlanIndex = npi;
			ctiID = cti;
			ringSetting = r;
			display = disp;
			label = l;

		}
		public bool EqualsDeviceNPM(DeviceNPM dev)
		{
			bool matches = false;
			if(dev != null)
			{
				matches = true;
				matches &= (this.pkid == dev.pkid);
				matches &= (this.fkNumPlan == dev.fkNumPlan);
				matches &= (this.fkDevice == dev.fkDevice);
				matches &= (this.numPlanIndex == dev.numPlanIndex);
				matches &= (this.ctiID == dev.ctiID);
				matches &= (this.ringSetting == dev.ringSetting);
				matches &= (this.display == dev.display);
				matches &= (this.label == dev.label);
							
			}
			return matches;
		}

	}
}
