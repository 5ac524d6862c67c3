/*
 * Stores a phone message through PhoneMessagesDb, with fixed "CallAlert" and "CallAlert
 * Notification" arguments and two empty strings. It returns either the new message id or a
 * ViewMessage URL that reads the message back with source=db.
 */
using System.Data.SqlClient;
using System.Web;

using Shared.DB;

namespace Shared.Modules.PhoneMessages
{
	/// <summary>
	/// Summary description for MessageFactory.
	/// </summary>
	public class MessageFactory
	{
		public static string getDbUrl(string sqlConnectionString, string baseUrl, string message)
		{
			int message_id = PhoneMessagesDb.insert(sqlConnectionString ,"CallAlert", "CallAlert Notification", message , "" , "" );

			// Example: baseUrl "x" with id 42 gives
			// "x/Shared/Modules/PhoneMessages/ViewMessage.aspx?source=db&message_id=42"; a slash
			// is added after baseUrl.
			return string.Format("{0}/Shared/Modules/PhoneMessages/ViewMessage.aspx?source=db&message_id={1}" , baseUrl, message_id);
		}


		public static int getMessageId(string sqlConnectionString, string message)
		{
			return PhoneMessagesDb.insert(sqlConnectionString ,"CallAlert", "CallAlert Notification", message , "" , "" );
		}


	}
}
