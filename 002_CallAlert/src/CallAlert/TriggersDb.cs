/*
 * Reads and writes the Triggers table. getAll lists only rows with isActive = 1, in triggerName
 * order, while getById reads any row whatever its isActive. insert and update take their SQL and
 * parameters from DbScripts, built from the row's table, and delete only clears isActive. update
 * and delete use NUnit's Assertion to require exactly one affected row.
 */
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using NUnit.Framework;

using Shared.DB;

using CallAlert.DataModel;

namespace CallAlert
{
	/// <summary>
	/// Summary description for TriggersDb.
	/// </summary>
	public class TriggersDb
	{

		public static TriggersDs.TriggersDataTable getAll()
		{
			TriggersDs ds = new TriggersDs();
			SqlDataAdapter adapter = new SqlDataAdapter( "select * from Triggers where isActive = 1 order by triggerName" , Configuration.sqlConnectionString);
			adapter.Fill(ds , ds.Triggers.TableName );
			return ds.Triggers;
		}

		public static TriggersDs.TriggersRow getById(int trigger_id)
		{
			TriggersDs ds = new TriggersDs();
			SqlDataAdapter adapter = new SqlDataAdapter( "select * from Triggers where trigger_id = @trigger_id" , Configuration.sqlConnectionString);
			adapter.SelectCommand.Parameters.AddWithValue("@trigger_id" , trigger_id);
			adapter.Fill(ds , ds.Triggers.TableName );
			// An id with no row makes the indexer throw rather than return null.
			return ds.Triggers[0];
		}


		public static int insert(TriggersDs.TriggersRow trigger)
		{
			// Returns the scalar produced by running the generated insert script with the row's
			// parameters.
			return DBTools.executeScalar(Configuration.sqlConnectionString , DbScripts.getInsertSql(trigger.Table) , DbScripts.getSqlParameters(trigger));
		}

		public static void update(TriggersDs.TriggersRow trigger)
		{
			int rowsAffected = DBTools.executeScalar(Configuration.sqlConnectionString , DbScripts.getUpdateSql(trigger.Table) , DbScripts.getSqlParameters(trigger));
			Assertion.AssertEquals(1, rowsAffected);
		}

		public static void delete(int trigger_id)
		{
			// Soft delete: the row stays with isActive=0, so getAll stops listing it but getById
			// still finds it; select @@ROWCOUNT returns how many rows the update touched.
			int rowsAffected = DBTools.executeScalar(Configuration.sqlConnectionString , "update Triggers set isActive=0 where trigger_id = @trigger_id; select @@ROWCOUNT;"
				, new SqlParameter("@trigger_id", trigger_id));
			// Any count other than 1, such as 0 for an unknown id, makes AssertEquals throw.
			Assertion.AssertEquals(1, rowsAffected);
		}
	}
}
