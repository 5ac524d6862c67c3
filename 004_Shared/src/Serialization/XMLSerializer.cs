using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Shared.Logging;

namespace Shared.Serialization
{


	/// <summary>
	/// Helper class used to serialize objects as XML
	/// </summary>
	public class XMLSerializer 
	{
		/// <summary>
		/// This method is used to serialize an object into an XML representation as a string
		/// </summary>
		/// <param name="instance"></param>
		/// <returns></returns>
		public static String serialize(object instance, System.Type objectType)
		{
			// The output is read from the memory stream before the writer is closed in finally.
			XmlWriter writer = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer(objectType);
				MemoryStream memoryWriter = new MemoryStream();
				writer = new XmlTextWriter(memoryWriter, System.Text.Encoding.UTF8);
				serializer.Serialize(writer, instance);
				// The bytes may begin with a UTF-8 byte order mark, which then appears at the
				// start of the returned string.
				return Encoding.UTF8.GetString(memoryWriter.ToArray());
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
		}

		/// <summary>
		/// The XML is encoded as UTF-8 bytes, and objectType must match the root element, or
		/// Deserialize throws.
		/// </summary>
		public static Object deserialize(String xml, System.Type objectType)
		{
			MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
			XmlSerializer serializer = new XmlSerializer(objectType);
			return serializer.Deserialize(stream);
		}
	}
}
