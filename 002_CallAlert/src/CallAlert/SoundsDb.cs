/*
 * Static helpers over tblSound, the table of sound file names, plus a check against Actions for
 * sounds still in use; each call runs one statement against Configuration.sqlConnectionString.
 */
using System.Data.SqlClient;
using CallAlert.DataModel;

using Shared.DB;

namespace CallAlert
{
	/// <summary>
	/// Summary description for SoundsDb.
	/// </summary>
	public class SoundsDb
	{
		public static SoundsDS.tblSoundDataTable getAll()
		{

			SoundsDS ds = new SoundsDS();
			SqlDataAdapter adapter = new SqlDataAdapter( "select * from tblSound" , Configuration.sqlConnectionString);
			adapter.Fill(ds , ds.tblSound.TableName );

			return ds.tblSound;
		}

		public static bool isSoundUsed(string soundToPlay)
		{
			// Counts Actions rows whose soundToPlay equals the file name; any count above zero
			// means the sound is in use.
			int count = DBTools.executeScalar( Configuration.sqlConnectionString , " select count(*) from Actions where soundToPlay = @soundToPlay" ,
				new SqlParameter("@soundToPlay" , soundToPlay ));
			if( count > 0)
			{
				return true;
			}
			return false;			
		}

		public static bool isSoundDefined(string soundFile)
		{
			// Same count test against tblSound, used to reject duplicate names before add.
			int count = DBTools.executeScalar( Configuration.sqlConnectionString , " select count(*) from tblSound where soundFile = @soundFile" ,
				new SqlParameter("@soundFile" , soundFile ));
			if( count > 0)
			{
				return true;
			}
			return false;			
		}

		public static void delete(string soundFile,int index)
		{
			// Indexes below 31 return without deleting, the same cutoff ActionEditor applies
			// before calling.
			if(index < 31)
				return;
			
			DBTools.executeNonQuery( Configuration.sqlConnectionString , "DELETE FROM tblSound WHERE soundFile = @soundFile" , new SqlParameter("@soundFile" , soundFile ));
		}

		public static void add(string soundFile)
		{
			DBTools.executeNonQuery( Configuration.sqlConnectionString , "INSERT INTO tblSound (soundFile) VALUES (@soundFile)" , new SqlParameter("@soundFile" , soundFile ));
		}


	}

}
