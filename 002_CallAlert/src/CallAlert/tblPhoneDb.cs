using System;
using System.Data.SqlClient;

namespace CallAlert
{
	/// <summary>
    /// Provides data access layer logic for phone-related data from data tables Device, cssCompany, devicepool and their child tables exended.
	/// </summary>
	public class tblPhoneDb
	{
        /// <summary>
        /// A row is always returned and never null. A device missing a CSS gets Guid.Empty there,
        /// and an unknown name gets a new row with random CSS and pool keys.
        /// </summary>
        public static DataModel.DeviceDs.DeviceRow getRowByName(string phoneName)
        {
            DataModel.DeviceDs ds = new CallAlert.DataModel.DeviceDs();
            using (SqlDataAdapter da = new SqlDataAdapter("select * from Device where name = @phoneName", Configuration.sqlConnectionString))
            {
                da.SelectCommand.Parameters.Add("@phoneName",phoneName);
                da.Fill(ds, ds.Device.TableName);
            }
            // Only a found device with a CSS key is returned untouched.
            if (ds.Device.Count>0 && !ds.Device[0].IsNull("fkCallingSearchSpace")) 
            {
                return ds.Device[0];
            }
            //an empty table to maintain the relations structure
            if (ds.Device.Count > 0)
            {
                // This fills the null column so reading fkCallingSearchSpace does not throw.
                ds.Device[0].fkCallingSearchSpace = System.Guid.Empty;
                return ds.Device[0];
            }
            else
            {
                // The row is not added to the table. Its fresh random keys match no CSS or pool,
                // so getCssRowById and getDpRowById return their placeholder rows.
                DataModel.DeviceDs.DeviceRow row = ds.Device.NewDeviceRow();
                row.fkCallingSearchSpace = System.Guid.NewGuid();
                row.fkDevicePool = System.Guid.NewGuid();
                return row;
            }
        }

        /// <summary>
        /// Resolves an extension mobility phone to the profile device in effect: the logged-in
        /// user's profile first, then the default profile, otherwise the phone itself.
        /// </summary>
        public static DataModel.DeviceDs.DeviceRow getRowByNameEM(string phoneName)
        {
            DataModel.DeviceDs.DeviceRow row = getRowByName(phoneName);
            // An unknown name gives a new row without a pkid: no extension mobility phone.
            if (row.IsNull("pkid"))
            {
                return row;
            }
            DataModel.ExtensionMobilityDynamicDs.extensionmobilitydynamicDataTable emTable = ExtensionMobilityDynamicDb.get(new SqlParameter("@fkdevice", row.pkid));
            if (emTable.Count == 0)
            {
                //not extension mobility phon
                return row;
            }
            //we have an EM, do we have an EM User ?
            System.Guid emUserDevice = System.Guid.Empty;
            bool emUserLoggedIn = false;
            // A null key and Guid.Empty both count as having no default profile.
            bool hasDefaultProfile = !row.IsikDevice_DefaultProfileNull() && row.ikDevice_DefaultProfile != System.Guid.Empty;
            foreach(DataModel.ExtensionMobilityDynamicDs.extensionmobilitydynamicRow emrow in emTable)
            {
                // A nonzero logintime marks a login, and the first such row wins.
                if (emrow.logintime != 0)
                {
                    emUserDevice = emrow.fkdevice_currentloginprofile;
                    emUserLoggedIn = true;
                    break;
                }
            }
            if (!emUserLoggedIn && !hasDefaultProfile)
            {
                //EM phone with no login and no default profile
                return row;
            }

            if (!emUserLoggedIn)
            {
                // The profile is found by pkid and then reloaded by name, so the fallbacks of
                // getRowByName apply to it as well.
                using (DataModel.DeviceDs.DeviceDataTable emDefaultProfile = DeviceDb.get(new SqlParameter("@pkid", row.ikDevice_DefaultProfile)))
                {
                    if (emDefaultProfile.Count > 0)
                    {
                        //this row will effectively act as the default profile row for this EM phone
                        return getRowByName(emDefaultProfile[0].name);
                    }
                }
            }
            else
            {
                using (DataModel.DeviceDs.DeviceDataTable emUserProfile = DeviceDb.get(new SqlParameter("@pkid", emUserDevice)))
                {
                    if (emUserProfile.Count > 0)
                    {
                        //this will be the device according to the EM user that is logged in
                        return getRowByName(emUserProfile[0].name);
                    }
                }
            }
            // A profile key that matches no device falls back to the phone's own row.
            return row;
        }

        /// <summary>
        /// returns the row with the provided Guid
        /// </summary>
        public static DataModel.CallingSearchSpaceDs.CallingSearchSpaceRow getCssRowById(System.Guid cssGuid)
        {
            DataModel.CallingSearchSpaceDs ds = new CallAlert.DataModel.CallingSearchSpaceDs();
            SqlDataAdapter da = new SqlDataAdapter("select * from CallingSearchSpace where pkid = @cssGuid", Configuration.sqlConnectionString);
            da.SelectCommand.Parameters.Add("@cssGuid", cssGuid);
            da.Fill(ds, ds.CallingSearchSpace.TableName);
            // With no match a new row is returned, not added to the table, and named "cssnull" so
            // callers still get a name.
            if (ds.CallingSearchSpace.Count > 0)
            {
                return ds.CallingSearchSpace[0];
            }
            else
            {
                DataModel.CallingSearchSpaceDs.CallingSearchSpaceRow row = ds.CallingSearchSpace.NewCallingSearchSpaceRow();
                row.name= "cssnull";
                return row;
            }
        }

        /// <summary>
        /// returns the row with the provided Guid
        /// </summary>
        public static DataModel.DevicePoolDs.DevicePoolRow getDpRowById(System.Guid dpGuid)
        {
            DataModel.DevicePoolDs ds = new CallAlert.DataModel.DevicePoolDs();
            SqlDataAdapter da = new SqlDataAdapter("select * from DevicePool where pkid = @dpGuid", Configuration.sqlConnectionString);
            da.SelectCommand.Parameters.Add("@dpGuid", dpGuid);
            da.Fill(ds, ds.DevicePool.TableName);
            // With no match a new row is returned, not added to the table, and named "dpnull".
            if (ds.DevicePool.Count > 0)
            {
                return ds.DevicePool[0];
            }
            else
            {
                DataModel.DevicePoolDs.DevicePoolRow row = ds.DevicePool.NewDevicePoolRow();
                row.name = "dpnull";
                return row;
            }
        }
    }
}
