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
        /// <summary>
        /// Fields are stored as given, with no null checks.
        /// </summary>
        public RoutePartition(Guid id, string n, string d)
        {
            
            pkid=id;
            name=n;
            description=d;
        }
        public bool EqualsRoutePartition(RoutePartition rp)
        {
            bool eq=false;
            if(rp!=null)
            {
                eq=true;
                // Combines every field with &=, so all three must match. A null argument always
                // gives false.
                eq&= this.pkid==rp.pkid;
                eq&= this.name==rp.name;
                eq&= this.description==rp.description;
            }
            return eq;
        }
    }
}
