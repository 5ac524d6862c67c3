/*
 * Stores phone messages in the database and reads one back as Cisco IP phone XML. insert fills a
 * typed dataset row with timestamps and passes generated insert SQL and parameters to DBTools.
 * getMessageXml calls pullMessage, which runs the pullMessage procedure through
 * executeScalarAsString, then wraps the encoded text in a CiscoIPPhoneText element.
 */
using System;
using System.Data.SqlClient;
using Shared.DB;
using AVVID.PhoneControl;

namespace Shared.Modules.PhoneMessages
{
    /// <summary>
    /// This object is used to create records in the DB and to read them back.
    /// </summary>
    public class PhoneMessagesDb
    {
        public static int insert(string sqlConnectionString
            , string messageType, string subject, string body, string from, string to)
		{
			// The row is never added to its table; it only serves as a template for building the
			// insert SQL and its parameters.
			PhoneMessagesDs.PhoneMessagesRow tempRow = new PhoneMessagesDs().PhoneMessages.NewPhoneMessagesRow();
            tempRow.messageType = messageType;
            tempRow.messageSubject = subject;
			tempRow.messageBody = body;
			tempRow.from = from;
			tempRow.to = to;
			tempRow.sentDate = DateTime.Now;
			// DateTime.Now is read twice, so expireDate is about, not exactly, one day after
			// sentDate.
			tempRow.expireDate = DateTime.Now.AddDays(1);
			return DBTools.executeScalar(sqlConnectionString
				, DbScripts.getInsertSql(tempRow.Table)
				, DbScripts.getSqlParameters(tempRow));
		}

        #region SQL Calls
        public static string pullMessage(string sqlConnectionString, int message_id)
        {

            return executeScalarAsString(sqlConnectionString
                , "exec pullMessage @message_id"
                , new SqlParameter("@message_id", message_id));
        }
        #endregion

        #region get Xml methods
        public static string getMessageXml(int message_id)
        {
            string message = PhoneMessagesDb.pullMessage(CallAlert.Configuration.sqlConnectionString, message_id);

            string xml = "<CiscoIPPhoneText>";

            // Encoding keeps characters in the stored text from breaking the XML markup.
            xml += "<Text>" + PhoneUtils.phoneEncodeXML(message) + "</Text>";

            xml += "</CiscoIPPhoneText>";

            return xml;
        }
        #endregion



        #region SQL Tools

        /// <summary>
        /// Executes the SQL and returns the first column of the first row in the
        /// result set returned by the query. Extra columns or rows are ignored.
        /// </summary>
        public static string executeScalarAsString(string sqlConnectString, string sql, params SqlParameter[] parameters)
        {
            object retval = null;
            SqlConnection conn = new SqlConnection(sqlConnectString);
            // Open runs before the try, so if it fails the finally block is never reached.
            conn.Open();

            try
            {
                SqlCommand command = new SqlCommand(sql, conn);
                if (parameters != null)
                {
                    DBTools.copySqlParameters(parameters, command.Parameters);
                }
                retval = command.ExecuteScalar();
            }
            finally
            {
                conn.Close();
            }

            // If the query yields no row, retval is null and GetType throws a
            // NullReferenceException; a DBNull or numeric result goes to the else branch.
            if (retval.GetType().ToString() == "System.String")
            {
                return (string)retval;
            }
            else
            {
                throw new Exception("Function executeScalar returned unhandled type: " + retval.GetType());

            }

        }
        #endregion
    }
}
