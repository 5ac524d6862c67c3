/*
 * Holds one row of the routepartition table (pkid, name, description); GetRoutePartitionCommand
 * passes that select to its SQLQueryCommand base, and parseResponse turns each returned row into a
 * RoutePartition, using Guid.Empty or "" when a child node is absent.
 */
using System;

namespace AVVID.AXL
{
    public class RoutePartition
    {
        public System.Guid pkid = System.Guid.Empty;
        public string name = "";
        public string description = "";

        public RoutePartition()
        {
        }
        public RoutePartition(Guid id, string n, string d)
        {
            
            pkid=id;
            name=n;
            description=d;
        }
        /// <summary>
        /// Compares all three fields, so two partitions with equal pkid but different name or
        /// description are unequal; a null argument returns false.
        /// </summary>
        public bool EqualsRoutePartition(RoutePartition rp)
        {
            bool eq=false;
            if(rp!=null)
            {
                eq=true;
                eq&= this.pkid==rp.pkid;
                eq&= this.name==rp.name;
                eq&= this.description==rp.description;
            }
            return eq;
        }
    }
}

namespace AVVID.AXL
{
    public class GetRoutePartitionCommand : SQLQueryCommand
    {
        public GetRoutePartitionCommand(AXLContext axlContext)
            : base(axlContext, "select pkid, name, description from routepartition")
        {
        }

        public static RoutePartition[] parseResponse(string response)
        {
            System.Collections.ArrayList partitions = new System.Collections.ArrayList();
            foreach (System.Xml.XmlNode node in getRows(response))
            {
                partitions.Add(new RoutePartition(
                    Shared.Setup.XmlUtils.getChildNodeInnerGuid(node, "pkid", Guid.Empty),
                    Shared.Setup.XmlUtils.getChildNodeInnerText(node, "name", ""),
                    Shared.Setup.XmlUtils.getChildNodeInnerText(node, "description", "")));
            }
            // The typed ToArray gives a RoutePartition[] cast; when getRows yields no nodes, the
            // result is an empty array.
            return (RoutePartition[])partitions.ToArray(typeof(RoutePartition));
        }
    }
}
