/*
 * Builds the XML text of a phone input screen by string formatting. CiscoIPPhoneInput puts title,
 * prompt and url into fixed tags and appends the ToString output of its two item collections. Each
 * collection concatenates its items' ToString output in insertion order.
 */
namespace AVVID.CiscoXML {
    public class CiscoIPPhoneInput : CiscoIPUIXml {

        public string title;
        public string prompt;
        public string url;      //Default Url
        public CiscoIPItemCollection inputItemCollection;
        public CiscoIPItemCollection softKeyItemCollection;

        public CiscoIPPhoneInput(string title, string prompt, string url)
        {
            this.title = title;
            this.prompt = prompt;
            this.url = url;
            
            inputItemCollection = new CiscoIPItemCollection();
            softKeyItemCollection = new CiscoIPItemCollection();
        }

        public override string ToString()
        {
            // Input items are written before soft keys; an empty collection contributes an empty
            // string.
            return string.Format("<CiscoIPPhoneInput><Title>{0}</Title><Prompt>{1}</Prompt><URL>{2}</URL>{3}{4}</CiscoIPPhoneInput>", title, prompt, url, inputItemCollection.ToString(), softKeyItemCollection.ToString());
        }
    }

    public class CiscoIPItemCollection {
        private System.Collections.ArrayList items;

        public CiscoIPItemCollection() {
            items = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Any object is accepted; its ToString output is what appears in the XML, as with
        /// CiscoIPMenuItem.
        /// </summary>
        public void add(object item) {
            items.Add(item);
        }

        public override string ToString() {
            string str = "";

            foreach (object item in items) {
                str += item.ToString();
            }

            return str;
        }

        public int count
        {
            get
            {
                return items.Count;
            }
        }

    }

    public abstract class CiscoIPUIXml {
        public bool imediateExpire = true;
    }
}
