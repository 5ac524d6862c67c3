/*
 * Reads and changes ringer settings of phone lines held in SQL views, then resets the affected
 * phones through AXL so they pick up the change. Both setters write ringSettingIdle first and then
 * copy idle into ringSettingActive for every row, so the two columns end up equal. A device reset
 * is sent only for phones whose setting changed. getLineRangeClause builds the lineNumber filter
 * shared by the status and line queries.
 */
using System;
using System.Data ;
using System.Data.SqlClient ;
using Shared.DB ;
using AVVID.AXL ;
using Shared.Logging;

namespace AVVID.PhoneControl
{
	/// <summary>
	/// Summary description for RingerControl.
	/// </summary>
	public class RingerControl
	{
		/// <summary>
		/// Returns every RingerStatus column for lines in the range. Both bounds empty or null
		/// returns all rows.
		/// </summary>
		public static DataTable getRingerStatus( string sqlConnectionString, string startLineNumber, string endLineNumber )
		{
			return DBTools.getDataTable( sqlConnectionString,
				" select * from RingerStatus " +
				" where " + getLineRangeClause( startLineNumber, endLineNumber ) ) ;
		}

		public static int setRingerStatus( string sqlConnectionString,
			PhoneLineIdentifier phoneLineIdentifier, RingerSettings ringerSettings,
			string phoneName,
			string dbCallManager, string[] axlCallManagers, string cmAdminUser, string cmAdminPassword,
			Logger logger,bool callManagerVer5, bool callManagerVerCME, bool cucm10OrGreater, string axlVersion )
		{
            // The update only touches a row whose idle or active setting differs from the
            // requested one. That way @@ROWCOUNT is 0 when the line already has this setting.
            string cmdtext = " update PhonesLinesV set ringSettingIdle = @ringerSettings " +
                " where line_guid = @line_guid and phone_guid=@phone_guid " +
                " and ( ringSettingIdle <> @ringerSettings or ringSettingActive <> @ringerSettings ) " +
                " select @@ROWCOUNT ";
            SqlParameter[] cmdparams = {
                                    new SqlParameter("@phone_guid", phoneLineIdentifier.phone_guid),
                                    new SqlParameter("@line_guid", phoneLineIdentifier.line_guid),
                                    new SqlParameter("@ringerSettings", ringerSettings) };

            int updateCount = DBTools.executeScalar(sqlConnectionString, cmdtext, cmdparams);
			// This copies idle into active across all rows of PhonesLinesV, not just this line. It
			// runs even when nothing was updated.
			DBTools.executeNonQuery( sqlConnectionString,
				" update PhonesLinesV set ringSettingActive = ringSettingIdle " ) ;

			// A reset is sent only when exactly one row changed. A count of 0 (already set) skips
			// the reset, and so would any larger count.
			if ( updateCount == 1 )
			{
				// A new AXLContext is built from the supplied call managers and credentials for
				// this single reset.
				AXLContext axlContext = new AXLContext( axlCallManagers, cmAdminUser, cmAdminPassword,
				  logger,	callManagerVer5, callManagerVerCME, cucm10OrGreater, axlVersion) ;

				DoDeviceResetCommand cmd = new DoDeviceResetCommand( axlContext, phoneName, false ) ;
				cmd.send() ;
			}
			return updateCount ;
		}

		/// <summary>
		/// The version must match one of four exact strings. On 3.1 and 3.2, disabling gives
		/// cm31Disable. On 3.3 and 4.0, disabling casts the integer parsed from ringerDisabledMode,
		/// which throws on null or non-numeric text. Any other version, such as "5.0", throws even
		/// when enable is true.
		/// </summary>
		public static RingerSettings getRingerSettings(Boolean enable, string cmVersion, string ringerDisabledMode)
		{
            if (cmVersion == "3.1" || cmVersion == "3.2")
            {
                if (enable)
                {
                    return RingerSettings.enable;
                }
                else
                {
                    return RingerSettings.cm31Disable;
                }
            }
            else if (cmVersion == "3.3" || cmVersion == "4.0")
            {
                if (enable)
                {
                    return RingerSettings.enable;
                }
                else
                {
                    return (RingerSettings)Int32.Parse(ringerDisabledMode);
                }
            }
            else
            {
                //Unexpected Call Manager Version:
                throw new Exception("Unknown Call Manager version" + cmVersion);
            }

		}

		public static void setMultipleRingerStatus( string sqlConnectionString, int scheduleID, RingerSettings ringerSettings,
			string dbCallManager, string[] axlCallManagers, string cmAdminUser, string cmAdminPassword,
			Logger logger,bool callManagerVer5, bool callManagerVerCME, bool cucm10OrGreater, string axlVersion )
		{
            // Phone names are read before the update, because afterwards the "differs" condition
            // would match nothing. A phone appears once for each of its differing lines in the
            // schedule.
            string cmdtext = " select p.phoneName from PhonesV p " +
                " inner join PhonesLinesV pl on pl.phone_guid=p.phone_guid " +
                " inner join SchedulesPhones sp on sp.phone_guid=pl.phone_guid and sp.line_guid=pl.line_guid " +
                " where sp.schedule_id = @schedule_id and " +
                " ( pl.ringSettingIdle <> @ringerSettings or pl.ringSettingActive <> @ringerSettings ) ";
            SqlParameter[] cmdparams = {
								new SqlParameter("@schedule_id", scheduleID),
								new SqlParameter("@ringerSettings", ringerSettings) };

            DataTable dt = DBTools.getDataTable(sqlConnectionString, cmdtext, cmdparams);


			// Sets idle on every line of the schedule, including lines that already matched.
			DBTools.executeNonQuery( sqlConnectionString,
				" update PhonesLinesV set ringSettingIdle = @ringerSettings " +
				" from PhonesLinesV inner join SchedulesPhones " +
				" on SchedulesPhones.phone_guid = PhonesLinesV.phone_guid " +
				" and SchedulesPhones.line_guid = PhonesLinesV.line_guid " +
				" where SchedulesPhones.schedule_id = @schedule_id ",
				new SqlParameter[]{ new SqlParameter( "@schedule_id", scheduleID ),
									new SqlParameter( "@ringerSettings", ringerSettings ) } ) ;
			DBTools.executeNonQuery( sqlConnectionString,
				" update PhonesLinesV set ringSettingActive = ringSettingIdle " ) ;

			// Sends one reset per row read above, each with its own AXLContext. A phone listed for
			// two lines is reset twice.
			for ( int intI=0; intI < dt.Rows.Count; intI++ )
			{
				AXLContext axlContext = new AXLContext( axlCallManagers, cmAdminUser, cmAdminPassword,
					logger,	callManagerVer5, callManagerVerCME, cucm10OrGreater, axlVersion) ;
				DoDeviceResetCommand cmd = new DoDeviceResetCommand( axlContext, dt.Rows[intI]["PhoneName"].ToString(), false ) ;
				cmd.send() ;
			}
		}

		public static PhoneLineIdentifier[] getPhoneLines( string sqlConnectionString, string filter )
		{
			// Same query with no line-number bounds.
			return RingerControl.getPhoneLines( sqlConnectionString, null, null, filter ) ;
		}

		public static PhoneLineIdentifier[] getPhoneLines( string sqlConnectionString, string startLineNumber, string endLineNumber, string filter )
		{
			string strSql = "select phone_guid, line_guid from PhonesLinesV " +
				" where " + getLineRangeClause( startLineNumber, endLineNumber ) ;
			// filter is appended verbatim as an SQL condition. Null adds nothing.
			if ( filter != null )
			{
				strSql = strSql + " and " + filter ;
			}
			DataTable dt = Shared.DB.DBTools.getDataTable( sqlConnectionString,
				strSql ) ;
			// The array is sized to the row count, so no rows gives an empty array, not null.
			PhoneLineIdentifier[] p = new PhoneLineIdentifier[dt.Rows.Count];

			for ( int intI=0; intI < dt.Rows.Count; intI++ )
			{
				// The GUID columns are turned into text and parsed back by the string constructor.
				p[intI] = new PhoneLineIdentifier( dt.Rows[intI]["phone_guid"].ToString(), dt.Rows[intI]["line_guid"].ToString() ) ;
			}
			return p ;
		}

		public static string getLineRangeClause( string startLineNumber, string endLineNumber )
		{
			// Starting from "1=1" means each bound can be added with " and ", and with no bounds
			// the clause is true for every row. For start "100" and end "" the result is " 1=1
			// and lineNumber >= '100'".
			string lineRangeClause = " 1=1 " ;
			if ( startLineNumber != "" && startLineNumber != null )
			{
				// Single quotes are doubled, so "a'b" becomes 'a''b' inside the literal.
				lineRangeClause = lineRangeClause + string.Format( " and lineNumber >= '{0}'", startLineNumber.Replace( "'", "''" ) ) ;
			}
			if ( endLineNumber != "" && endLineNumber != null )
			{
				lineRangeClause = lineRangeClause + string.Format( " and lineNumber <= '{0}'", endLineNumber.Replace( "'", "''" ) ) ;
			}
			return lineRangeClause ;
		}
	}
}
