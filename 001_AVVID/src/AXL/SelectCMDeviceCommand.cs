/*
 * Polls the realtime service for the registration of up to 200 named devices and works out which
 * ones changed since the previous poll. ToString builds the SelectCmDevice request and echoes the
 * StateInfo token saved from the last reply. The caller posts it with sendRIS, stores the reply in
 * currentResponse and then calls parseResponse. parseResponse compares each returned device with
 * cucmDeviceStates, replaces the stored record, marks missing devices on changed nodes as
 * unregistered and saves the new token. The dictionary and the token together carry state from one
 * poll to the next.
 */
using System;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Collections;

using Shared.DataStructures;

namespace AVVID.AXL
{
    public class SelectCMDeviceCommand : AXLCommand
    {
        /// <summary>
        /// Opaque token from the previous reply's StateInfo element; it is null until the first
        /// successful parse and is sent back only when useStateInfo_ is true.
        /// </summary>
        public string stateInfo;
        /// <summary>
        /// Must hold the raw reply before parseResponse is called;
        /// SelectCMDeviceCollection.ExecuteCommands assigns the result of sendRIS here.
        /// </summary>
        public string currentResponse;
        private bool useStateInfo_ = true;
        public bool Updated = true;
        /// <summary>
        /// Keyed by device name as supplied, case included; a returned device's entry is replaced
        /// by a new CMDevice, and that same object is handed to callers in the change list.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, CMDevice> cucmDeviceStates = new System.Collections.Generic.Dictionary<string,CMDevice>();

        private string messages = string.Empty;

        /// <summary>
        /// Dictionary.Add throws ArgumentException if names contains the same string twice.
        /// </summary>
        public SelectCMDeviceCommand(AXLContext axlContext, string[] names, bool useStateInfo)
        {
            axlContext_ = axlContext;
            useStateInfo_ = useStateInfo;
            cucmDeviceStates.Clear();
            foreach (string s in names)
            {
                CMDevice state = new CMDevice();
                state.name = s;
                cucmDeviceStates.Add(s, state);
            }
        }


        public string Messages
        {
            get
            {
                return messages;
            }
        }

        public int NumberOfDevices
        {
            get
            {
                int count = 0;
                if (cucmDeviceStates != null)
                {
                    count = cucmDeviceStates.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Null names and names already present are skipped.
        /// </summary>
        public void AddDevice( string deviceName )
        {
            if (  deviceName != null && !cucmDeviceStates.ContainsKey(deviceName) )
            {
                CMDevice state = new CMDevice();
                state.name = deviceName;
                cucmDeviceStates.Add(deviceName, state);
            }
        }

        /// <summary>
        /// Two layouts. For version 5 or 6, the criteria and the item array are separate elements
        /// linked by href to id1 and id2; otherwise they are nested inline under SelectCmDevice.
        /// Neither layout writes an envelope; this text is handed to SOAPMessageRIS in sendRIS.
        /// </summary>
        public override string ToString()
        {
            string arraySize = string.Format("tns:SelectItem[{0}]", cucmDeviceStates.Count);
            StringWriter s = new StringWriter();
            XmlTextWriter axl = new XmlTextWriter(s);
            axl.Formatting = Formatting.Indented;
            // Attributes are written with single quotes, for example xsi:type='xsd:string'.
            axl.QuoteChar = '\'';

            if ( axlContext_.callManagerVer5_ || axlContext_.callManagerVer6_ )
            {
                axl.WriteStartElement("tns:SelectCmDevice");
                {
                    axl.WriteStartElement("StateInfo");
                    axl.WriteAttributeString("xsi:type", "xsd:string");
                    if (stateInfo != null && useStateInfo_ == true)
                    {
                        // WriteRaw bypasses escaping, so <, > and double quotes are replaced with
                        // entity text here. Example: <a x="1"> is sent as &lt;a
                        // x=&quot;1&quot;&gt;. parseResponse later passes the received token
                        // through HtmlDecode.
                        axl.WriteRaw(stateInfo.Replace("<", "&lt;").Replace("\"", "&quot;").Replace(">", "&gt;"));
                    }
                    axl.WriteEndElement();
                
                    axl.WriteStartElement("CmSelectionCriteria");
                    axl.WriteAttributeString("href", "#id1");
                    axl.WriteEndElement();
                }
                axl.WriteEndElement();

                axl.WriteStartElement("tns:CmSelectionCriteria");
                axl.WriteAttributeString("id","id1");
                axl.WriteAttributeString("xsi:type","tns:CmSelectionCriteria");
                {

                    // The 200 limit matches SelectCMDeviceCollection.CISCO_MAX_DEVICE_REQUEST,
                    // which caps how many names the collection puts in one command.
                    axl.WriteStartElement ("MaxReturnedDevices");
                    axl.WriteAttributeString("xsi:type","xsd:unsignedInt");
                    axl.WriteRaw("200");
                    axl.WriteEndElement();

                    axl.WriteStartElement("Class");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Any");
                    axl.WriteEndElement();

                    axl.WriteStartElement("Model");
                    axl.WriteAttributeString("xsi:type","xsd:unsignedInt");
                    axl.WriteRaw("255");
                    axl.WriteEndElement();

                    // Only registered devices are requested; correspondingly, parseResponse sets
                    // registered to true for every returned device and treats unreturned devices
                    // on changed nodes as unregistered.
                    axl.WriteStartElement("Status");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Registered");
                    axl.WriteEndElement();

                    axl.WriteStartElement("NodeName");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteEndElement();

                    axl.WriteStartElement("SelectBy");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Name");
                    axl.WriteEndElement();


                    axl.WriteStartElement("SelectItems");
                    axl.WriteAttributeString("href","#id2");
                    axl.WriteEndElement();

                }
                axl.WriteEndElement();
                
                
                axl.WriteStartElement("soapenc:Array");
                axl.WriteAttributeString("id","id2");
                // The declared size is the device count and does not include the trailing xsi:null
                // Item written after the loop; for example, 3 devices give tns:SelectItem[3] with
                // four Item children.
                axl.WriteAttributeString("soapenc:arrayType", arraySize);
                foreach( CMDevice state in cucmDeviceStates.Values )
                {
                    axl.WriteStartElement("Item");
                        axl.WriteAttributeString("xsi:type", "tns:SelectItem");
                        
                        axl.WriteStartElement("Item");
                        axl.WriteAttributeString("xsi:type", "xsd:string");
                        axl.WriteRaw(state.name);
                        axl.WriteEndElement(); //Item

                    axl.WriteEndElement();
                }
                axl.WriteStartElement("Item");
                axl.WriteAttributeString("xsi:null", "1");
                axl.WriteEndElement(); //item
                axl.WriteEndElement(); //SelectItems array
                
            }
            else
            {
                axl.WriteStartElement("tns:SelectCmDevice");

                axl.WriteStartElement("StateInfo");
                axl.WriteAttributeString("xsi:type", "xsd:string");
                if (stateInfo != null && useStateInfo_ == true)
                {
                    axl.WriteRaw(stateInfo.Replace("<", "&lt;").Replace("\"", "&quot;").Replace(">", "&gt;"));
                }
                axl.WriteEndElement();
                

                axl.WriteStartElement("CmSelectionCriteria");
                    axl.WriteAttributeString("xsi:type", "tns:CmSelectionCriteria");
                
                    axl.WriteStartElement ("MaxReturnedDevices");
                    axl.WriteAttributeString("xsi:type","xsd:unsignedInt");
                    axl.WriteRaw("200");
                    axl.WriteEndElement();

                    axl.WriteStartElement("Class");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Any");
                    axl.WriteEndElement();

                    axl.WriteStartElement("Model");
                    axl.WriteAttributeString("xsi:type","xsd:unsignedInt");
                    axl.WriteRaw("255");
                    axl.WriteEndElement();

                    axl.WriteStartElement("Status");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Registered");
                    axl.WriteEndElement();

                    axl.WriteStartElement("NodeName");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteEndElement();

                    axl.WriteStartElement("SelectBy");
                    axl.WriteAttributeString("xsi:type","xsd:string");
                    axl.WriteRaw("Name");
                    axl.WriteEndElement();

                    axl.WriteStartElement("SelectItems");
                    // This layout declares the soapenc prefix on SelectItems itself and names each
                    // entry item in lower case, unlike the Item used in the version 5 or 6 layout.
                    axl.WriteAttributeString("soapenc:arrayType", string.Format("tns:SelectItem[{0}]", cucmDeviceStates.Count));
                    axl.WriteAttributeString("xsi:type", "soapenc:Array");
                    axl.WriteAttributeString("xmlns:soapenc", "http://schemas.xmlsoap.org/soap/encoding/");
                    foreach( CMDevice state in cucmDeviceStates.Values )
                    {
                        axl.WriteStartElement("item");
                            axl.WriteAttributeString("xsi:type", "tns:SelectItem");
                        
                            axl.WriteStartElement("Item");
                            axl.WriteAttributeString("xsi:type", "xsd:string");
                            axl.WriteRaw(state.name);
                            axl.WriteEndElement(); //Item

                        axl.WriteEndElement();
                    }
                    axl.WriteEndElement(); //SelectItems array

                axl.WriteEndElement(); //CmSelectionCriteria
                
                axl.WriteEndElement(); //SelectCmDevice
            }
            
            return s.ToString();
        }

        /// <summary>
        /// parse the AXL and Ris respons
        /// </summary>
        /// <param name="isVer5OrGreater"></param>
        /// <returns></returns>

        public ArrayList parseResponse(bool isVer5OrGreater)
        {
            // Holds only devices whose state changed in this reply. The list also comes back empty
            // when the reply is not well-formed XML, and then stored states and stateInfo stay as
            // they were.
            ArrayList updatedDevices = new ArrayList();

            messages = String.Empty;

            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs or external entities referenced by the reply are not fetched.
            doc.XmlResolver = null;
            bool loaded = true;
            try
            {
                XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
                manager.AddNamespace("soapenv", "http://schemas.xmlsoap.org/soap/envelope/");
                manager.AddNamespace("ns1", "http://schemas.cisco.com/ast/soap/");
                // A null currentResponse makes StringReader throw ArgumentNullException, which the
                // XmlException handler does not catch.
                doc.Load(new StringReader(currentResponse));

            }
            catch (XmlException)
            {
                loaded = false;
            }

            if (loaded == true)
            {
                // Maps each node name in this reply to whether it reported new data; the loop
                // below uses it to decide which unreturned devices count as unregistered.
                System.Collections.Generic.Dictionary<string, bool> cmNodesWasChanged = new System.Collections.Generic.Dictionary<string, bool>();
                //ugly but Ris 7.x and below xml returns items. CUCM 9.0 returns CMDevice
                string nodeXPath = isVer5OrGreater ? "//SelectCmDeviceResult/CmNodes/item" : "//SelectCmDeviceResult/CmNodes/CmNode";
                XmlNodeList nodes = doc.SelectNodes(nodeXPath);

                foreach (XmlNode node in nodes)
                {
                    string cmNodeName = Shared.Setup.XmlUtils.getChildNodeInnerText(node, "Name", "unknown");
                    // A node without NoChange is treated as unchanged; any text other than true or
                    // false makes Boolean.Parse throw FormatException.
                    bool cmNodeNoChange = Boolean.Parse(Shared.Setup.XmlUtils.getChildNodeInnerText(node, "NoChange", "true"));
                    // Two nodes with the same Name make this Add throw ArgumentException.
                    cmNodesWasChanged.Add(cmNodeName, !cmNodeNoChange);//true means ris returned updated data

                    // Devices under unchanged nodes are not read, so their stored records are left
                    // as they were.
                    if (cmNodeNoChange == false)
                    {

                        //ugly but Ris 7.x and below xml returns items. CUCM 9.0 returns CMDevice
                        string cmDeviceXPath = isVer5OrGreater ? "CmDevices/item" : "CmDevices/CmDevice";
                        XmlNodeList cmDevices = node.SelectNodes(cmDeviceXPath);
                        foreach (XmlNode cmDevice in cmDevices)
                        {
                            CMDevice device = new CMDevice();
                            // The name is upper-cased before lookup, so a key stored with
                            // lower-case letters never matches.
                            device.name = Shared.Setup.XmlUtils.getChildNodeInnerText(cmDevice, "Name", "").ToUpper();
                            device.ip = Shared.Setup.XmlUtils.getChildNodeInnerText(cmDevice, "IpAddress", "");
                            device.status = Shared.Setup.XmlUtils.getChildNodeInnerText(cmDevice, "Status", "");
                            device.timeStamp = Shared.Setup.XmlUtils.getChildNodeInnerInt(cmDevice, "TimeStamp", 0);
                            device.cucmNodeName = cmNodeName;
                            device.registered = true;
                            device.returned = true;
                            // Devices in the reply that were not requested are dropped.
                            if (cucmDeviceStates.ContainsKey(device.name))//Check if key is in state
                            {
                                // A device counts as changed when its IP or node differs or it was
                                // not registered before. Example: a fresh record has ip UNKNOWN
                                // and registered false, so a device's first appearance is always
                                // reported.
                                if (cucmDeviceStates[device.name].ip != device.ip || !cucmDeviceStates[device.name].registered ||
                                    cucmDeviceStates[device.name].cucmNodeName != device.cucmNodeName)
                                {
                                    updatedDevices.Add(device);//Mark as changed
                                }
                                // The new object replaces the old one whether or not it counted as
                                // changed, so status and timeStamp always follow the latest reply.
                                cucmDeviceStates[device.name] = device;//Update state
                            }
                        }
                    }

                }

                //handle changes in Unregistered state 

                foreach (CMDevice state in cucmDeviceStates.Values)
                {
                    // A record still carrying the default node name unknown matches only a node
                    // reported under that name, so a device never seen registered is not reported
                    // here.
                    if (cmNodesWasChanged.ContainsKey(state.cucmNodeName))
                    {
                        if (!state.returned && cmNodesWasChanged[state.cucmNodeName])
                        {
                            // Only fields of stored objects change in this loop, not the
                            // dictionary itself, which keeps the enumeration over Values valid.
                            state.ip = "UNKNOWN";
                            state.status = "UnRegistered";
                            state.registered = false;
                            updatedDevices.Add(state);
                        }
                    }
                    // Cleared for every record, so the next parse starts with no device marked as
                    // returned.
                    state.returned = false;
                }
                //end loop


                //save the stateinfo for the next call
                XmlNodeList stateInfos = doc.GetElementsByTagName("StateInfo");
                // Only the first StateInfo element is used; if the reply has none, the token from
                // the previous poll is kept.
                if (stateInfos != null && stateInfos.Count > 0)
                {
                    stateInfo = HtmlDecode(stateInfos[0].InnerText);
                }
            }
            return updatedDevices;

        }
    }
}
