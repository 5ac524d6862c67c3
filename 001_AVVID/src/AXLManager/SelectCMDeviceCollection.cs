/*
 * Splits a list of device names across SelectCMDeviceCommand objects of at most 200 names each and
 * polls those commands in sequence. devices records every name ever added, so later name lists add
 * only what is new. A new name goes into the first command with room or starts a new command. The
 * context and useStateInfo must be set before commands are built, because each command captures
 * them at construction.
 */
using System.Collections;

using AVVID.AXL;

namespace AVVID.AXLManager
{
	public class SelectCMDeviceCollection
	{
		public const int CISCO_MAX_DEVICE_REQUEST = 200;
		private AXLContext axlContext;
		private bool useStateInfo = true;
		readonly ArrayList commands = new ArrayList();
        readonly System.Collections.Hashtable devices = new System.Collections.Hashtable();

		private string messages = string.Empty;
        public string Messages
        {
            get
            {
                return messages;
            }
        }


		public SelectCMDeviceCollection()
		{
		}

		public SelectCMDeviceCollection(AXLContext axlCon, ArrayList n)
		{
			this.SetAXLContext(axlCon);
			this.AddNewCommands(n);
		}

		public void SetAXLContext(AXLContext axlCon)
		{
			this.axlContext = axlCon;
		}

		public void SetUseStateInfo( bool use )
		{
			this.useStateInfo = use;
		}

		/// <summary>
		/// Resets the first command that holds the name; the device's next appearance in a reply is
		/// then reported as a change, because registered is false.
		/// </summary>
		public void SetUnknown(string deviceName)
		{
			foreach (SelectCMDeviceCommand command in commands)
			{
				if (command.cucmDeviceStates.ContainsKey(deviceName))
				{
					command.cucmDeviceStates[deviceName].ip = "UNKNOWN";
					command.cucmDeviceStates[deviceName].status = "UnRegistered";
					command.cucmDeviceStates[deviceName].registered = false;
					break;
				}
			}
		}

		/// <summary>
		/// Add Commands to this collection based on the names given
		/// This method is typically called only once
		/// </summary>
		/// <param name="deviceNames"></param>
		public void AddNewCommands(ArrayList deviceNames)
		{
            // Ceiling division. Example: 450 names give 2 + 1 = 3 commands holding 200, 200 and 50
            // names; 400 names give exactly 2, and an empty list gives none.
            int numCommands = deviceNames.Count / CISCO_MAX_DEVICE_REQUEST + (deviceNames.Count % CISCO_MAX_DEVICE_REQUEST == 0 ? 0 : 1);
			for (int cmds = 0; cmds < numCommands; cmds ++)
			{
                int numDevices = deviceNames.Count % CISCO_MAX_DEVICE_REQUEST == 0 ? CISCO_MAX_DEVICE_REQUEST : deviceNames.Count % CISCO_MAX_DEVICE_REQUEST;
                int current = (cmds == numCommands - 1 ? numDevices : CISCO_MAX_DEVICE_REQUEST);

				string[] names = new string[ current ];
				for (int devs = 0 ; devs < current; devs ++)
				{
					names[devs] = deviceNames[devs + cmds * CISCO_MAX_DEVICE_REQUEST].ToString();
					// A name repeated within this list is recorded in devices only once but still
					// reaches the command constructor twice, where its dictionary Add throws.
					if ( !this.devices.ContainsKey(names[devs]) )
					{
						this.devices.Add(names[devs], null);
					}
				}

				SelectCMDeviceCommand scd = new SelectCMDeviceCommand(this.axlContext, names, this.useStateInfo);
				commands.Add(scd);
			}
		}

		public void AddName(string name)
		{

		}

		/// <summary>
		/// Udate the commands in this collection with new names
		/// Or add names to this collection if they don't already exist
		/// </summary>
		/// <param name="newNames"></param>
		public void UpdateNames(ArrayList newNames)
		{
			// Names already in devices are skipped, and names are never removed.
			if( newNames != null )
			{
				for(int i = 0; i < newNames.Count; i++)
				{
					if ( newNames[i] != null && !this.devices.ContainsKey(newNames[i].ToString()) )
					{
						this.AddDevice( newNames[i].ToString() );
					}
				}
			}
		}

		private void AddDevice( string device )
		{
			if (device != null )
			{
				this.devices.Add(device, null);
				bool added = false;
				foreach(object o in commands)
				{
					SelectCMDeviceCommand command = o as SelectCMDeviceCommand;
					// The first command holding fewer than 200 names takes the device; otherwise a
					// new one-name command is created.
					if ( command != null && command.NumberOfDevices < SelectCMDeviceCollection.CISCO_MAX_DEVICE_REQUEST )
					{
						command.AddDevice(device);
						added = true;
						break;
					}
				}

				if (!added)
				{
					string[] names = new string[]{device};
					SelectCMDeviceCommand scd = new SelectCMDeviceCommand(this.axlContext, names, this.useStateInfo);
					commands.Add(scd);
				}
			}
		}

		public ArrayList ExecuteCommands()
		{
			ArrayList devicesChanged = new ArrayList();
			messages = string.Empty;
			// Commands run one after another; an exception from sendRIS ends the loop and discards
			// changes already collected from earlier commands.
			foreach (object c in commands)
			{
				SelectCMDeviceCommand command = c as SelectCMDeviceCommand;
				if (command != null)
				{
					command.currentResponse = command.sendRIS();
					ArrayList list = command.parseResponse( axlContext.callManagerVer5_ || axlContext.callManagerVer6_ ) ;
					if (list != null && list.Count > 0)
					{
						devicesChanged.AddRange(list);
					}
				}
			}

			return devicesChanged;
		}

	}
}
