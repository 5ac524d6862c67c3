/*
 * Holds a phone text screen's title, prompt, body and softkeys, and renders them as a
 * CiscoIPPhoneText XML string.
 */
using System;

namespace AVVID.CiscoXML
{
	/// <summary>
	/// Summary description for CiscoIPPhoneText.
	/// </summary>
	public class CiscoIPPhoneText : CiscoIPUIXml
	{
		public string title ;
		public string prompt ;
		public string text ;
		public CiscoIPItemCollection softKeyItemCollection ;

		public CiscoIPPhoneText( string title, string prompt, string text )
		{
			this.title = title ;
			this.prompt = prompt ;
			this.text = text ;
			softKeyItemCollection = new CiscoIPItemCollection() ;
		}

		public override string ToString()
		{
			// Title, prompt and text are inserted as given, with no escaping. The softkey XML
			// comes after Text, inside the root element.
			return String.Format( "<CiscoIPPhoneText><Title>{0}</Title><Prompt>{1}</Prompt>" + 
				"<Text>{2}</Text>{3}</CiscoIPPhoneText>", title, prompt, text, softKeyItemCollection.ToString() ) ;
		}
	}
}
