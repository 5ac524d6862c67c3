/*
 * Builds the CiscoIPPhoneImage XML object a phone shows: the constructor takes the title, prompt,
 * position, size, depth and image data, and ToString writes them in that order with the soft keys
 * last.
 */
using System;

namespace AVVID.CiscoXML
{
	/// <summary>
	/// A CIP image (data as CiscoImage.gifToCip gives it) shown at locationX, locationY, with soft keys.
	/// </summary>
	public class CiscoIPPhoneImage : CiscoIPUIXml
	{
		public string title ;
		public string prompt ;
		public int locationX ;
		public int locationY ;
		public int width ;
		public int height ;
		public int depth ;
		public string data ;
		public CiscoIPItemCollection softKeyItemCollection ;

		public CiscoIPPhoneImage( string title, string prompt, int locationX, int locationY, int width, int height, int depth, string data )
		{
			this.title = title ;
			this.prompt = prompt ;
			this.locationX = locationX ;
			this.locationY = locationY ;
			this.width = width ;
			this.height = height ;
			this.depth = depth ;
			this.data = data ;
			// Soft keys start as a new collection that callers add to after construction.
			softKeyItemCollection = new CiscoIPItemCollection() ;
		}

		public override string ToString()
		{
			// No value is escaped here; title, prompt and data go into the XML verbatim.
			return String.Format( "<CiscoIPPhoneImage><Title>{0}</Title><Prompt>{1}</Prompt>" + 
				"<LocationX>{2}</LocationX><LocationY>{3}</LocationY><Width>{4}</Width><Height>{5}</Height><Depth>{6}</Depth>" +
				"<Data>{7}</Data>{8}</CiscoIPPhoneImage>", title, prompt, locationX, locationY, width, height, depth, data, softKeyItemCollection.ToString() ) ;
		}
	}
}
