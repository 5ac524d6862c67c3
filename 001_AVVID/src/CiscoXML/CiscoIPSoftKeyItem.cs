namespace AVVID.CiscoXML {
  
    ///		Class that defines a soft key of a Cisco IP Phone screen
    
    public class CiscoIPSoftKeyItem  {
        public string name;
        public string url;
        public string position;

        public CiscoIPSoftKeyItem(string name, string url, string position) {
            this.name = name;
            this.url = url;
            this.position = position;
        }

        /// <summary>
        /// Name and url are inserted verbatim, as in CiscoIPMenuItem.
        /// </summary>
        public override string ToString() {
            return string.Format("<SoftKeyItem><Name>{0}</Name><URL>{1}</URL><Position>{2}</Position></SoftKeyItem>", name, url, position);
        }
    }
}
