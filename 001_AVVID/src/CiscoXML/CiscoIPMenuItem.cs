namespace AVVID.CiscoXML {
  
    ///		Class that defines the Cisco IP PhoneMenu item
    
    public class CiscoIPMenuItem  {
        #region Attributes
        public string name;
        public string url;
        #endregion

        #region Constructors
        public CiscoIPMenuItem(string name, string url) {
            this.name = name;
            this.url = url;
        }
        #endregion

        #region ToString methods
        /// <summary>
        /// Name and url are inserted verbatim, so any '&lt;' or '&amp;' in them must already be
        /// escaped by the caller.
        /// </summary>
        public override string ToString() {     //Returns the XML representation of the item
            return string.Format("<MenuItem><Name>{0}</Name><URL>{1}</URL></MenuItem>",name,url);
        }

        #endregion
    }
}
