/*
 * Looks up display details for a phone line by joining LineV to Device, with each selected column
 * wrapped in isnull so that a null comes back as an empty string. Both methods fill a fresh
 * LineInfoDs. When no usable row is found, they return a detached row whose fields all read "na".
 * getDeviceInfo also lays a physical device's Device fields and Location name over the line's own
 * values.
 */
using System.Data.SqlClient;
using System.Web.UI.WebControls;

using CallAlert.DataModel;

namespace CallAlert
{
	/// <summary>
	/// Summary description for LineInfoDb.
	/// </summary>
	public class LineInfoDb
	{
		
		public static LineInfoDs.LineInfoRow getLineInfo(string lineNumber)
		{
			LineInfoDs ds = new LineInfoDs();
			string sql =" select "
			+"\tisnull( description,'' ) as phoneDescription, "
			+" isnull( lineDisplay, '' ) as lineDisplay, "
			+" isnull( lineLabel, '' ) as lineLabel, "
			+" isnull( lineLocation, '' ) as lineLocation, "
			+" isnull( lineDescription, '' ) as lineDescription, "
			+" isnull( Device.location, '' ) as location, "
			+" isnull( Device.medicalInfo, '' ) as medicalInfo, "
			+" isnull( Device.manager, '' ) as manager, "
			+" isnull( Device.miscellaneous, '' ) as miscellaneous "
			+" from LineV "
			+" join Device on LineV.pkid = Device.pkid "
			+" where lineNumber = @lineNumber ";
		
			SqlDataAdapter adapter = new SqlDataAdapter( sql , Configuration.sqlConnectionString);
			adapter.SelectCommand.Parameters.AddWithValue("@lineNumber" , lineNumber);
			adapter.Fill(ds , ds.LineInfo.TableName );

			// Only exactly one match is used; zero rows, or several rows for the same line number,
			// both fall through to the "na" placeholder.
			if( ds.LineInfo.Count == 1)
				return ds.LineInfo[0];

			// NewLineInfoRow builds a row with the table's schema but does not add it to the
			// table, so the caller gets a detached row.
			LineInfoDs.LineInfoRow lir = ds.LineInfo.NewLineInfoRow();
			// populate na for nothing found
			lir.phoneDescription = "na";
			lir.lineDisplay = "na";
			lir.lineLabel = "na";
			lir.lineLocation = "na";
			lir.location = "na";
			lir.medicalInfo = "na";
			lir.manager = "na";
			lir.miscellaneous = "na";
			lir.lineDescription = "na";

			return lir;
		}

		public static LineInfoDs.LineInfoRow getDeviceInfo(string phoneName, string lineNumber, string physicalDeviceName)
		{
			LineInfoDs ds = new LineInfoDs();
			// top 1 caps the result at one row, so after Fill the count is 0 or 1 and the two
			// branches below cover every outcome.
			string sql =" select top 1 "
				+"isnull( description,'' ) as phoneDescription, "
				+" isnull( lineDisplay, '' ) as lineDisplay, "
				+" isnull( lineLabel, '' ) as lineLabel, "
				+" isnull( lineLocation, '' ) as lineLocation, "
				+" isnull( lineDescription, '' ) as lineDescription, "
				+" isnull( Device.location, '' ) as location, "
				+" isnull( Device.medicalInfo, '' ) as medicalInfo, "
				+" isnull( Device.manager, '' ) as manager, "
				+" isnull( Device.miscellaneous, '' ) as miscellaneous "
				+" from LineV "
				+" join Device on LineV.pkid = Device.pkid "
				+" where Device.name = @phoneName and lineNumber = @lineNumber";
		
			SqlDataAdapter adapter = new SqlDataAdapter( sql , Configuration.sqlConnectionString);
			adapter.SelectCommand.Parameters.AddWithValue("@phoneName" , phoneName);
			adapter.SelectCommand.Parameters.AddWithValue("@lineNumber" , lineNumber);
			adapter.Fill(ds , ds.LineInfo.TableName );

			// also need to pull the device location to override line's 
			// this is really the "physical device" location.

			//to get down to the physical device name
			DeviceDs.DeviceDataTable ddt = DeviceDb.get(new System.Data.SqlClient.SqlParameter("@name",physicalDeviceName));


			// populate na for nothing found
			LineInfoDs.LineInfoRow lir = ds.LineInfo.NewLineInfoRow();
			// These placeholders survive only when no line row is found; the found branch replaces
			// lir with the database row entirely.
			lir.phoneDescription = "na";
			lir.lineDisplay = "na";
			lir.lineLabel = "na";
			lir.lineLocation = "na";
			lir.location = "na";
			lir.medicalInfo = "na";
			lir.manager = "na";
			lir.miscellaneous = "na";
			lir.lineDescription = "na";

			if( ds.LineInfo.Count == 1)
			{
				// any info in the db, populate what is there.
				lir = ds.LineInfo[0];

				// dont need to update when phoneName == physicalDeviceName
				if(phoneName != physicalDeviceName  && ddt.Count > 0 )
				{
					// Example: phoneName "A" and physicalDeviceName "B" with a Device row for B
					// give A's display, label and description with B's location, medicalInfo,
					// manager and miscellaneous; a null in B becomes an empty string, not "na".
					lir.location = ddt[0].IslocationNull() ? string.Empty : ddt[0].location ;
					lir.medicalInfo = ddt[0].IsmedicalInfoNull() ? string.Empty : ddt[0].medicalInfo ;
					lir.manager = ddt[0].IsmanagerNull() ? string.Empty : ddt[0].manager ;
					lir.miscellaneous = ddt[0].IsmiscellaneousNull() ? string.Empty : ddt[0].miscellaneous ;
					// The description is switched to the physical device's only when
					// Configuration.replaceDescriptionWithPhysical is set; otherwise the line's
					// phoneDescription stays.
					if(Configuration.replaceDescriptionWithPhysical)
					{
						lir.phoneDescription =  ddt[0].IsdescriptionNull() ? string.Empty :ddt[0].description;
					}
                    // lineLocation becomes the name of the Location row whose pkid is the device's
                    // fkLocation; with no such row the line's own value is kept.
                    LocationDs.LocationDataTable locations = LocationDb.get(new SqlParameter("@pkid", ddt[0].fkLocation));
                    if (locations.Count > 0)
                    {
                        lir.lineLocation = locations[0].name;
                    }
				}
			}else if( ds.LineInfo.Count == 0 && ddt.Count > 0 )
			{ // just update from device table

				// With no line row, lineDisplay, lineLabel and lineDescription keep "na" while
				// these device fields come from the physical device, nulls becoming empty strings.
				lir.location = ddt[0].IslocationNull() ? string.Empty : ddt[0].location ;
				lir.medicalInfo = ddt[0].IsmedicalInfoNull() ? string.Empty : ddt[0].medicalInfo ;
				lir.manager = ddt[0].IsmanagerNull() ? string.Empty : ddt[0].manager ;
				lir.miscellaneous = ddt[0].IsmiscellaneousNull() ? string.Empty : ddt[0].miscellaneous ;
				if(Configuration.replaceDescriptionWithPhysical)
				{
					lir.phoneDescription =  ddt[0].IsdescriptionNull() ? string.Empty :ddt[0].description;
				}
                // Same lookup as above; with no matching Location row lineLocation stays "na".
                LocationDs.LocationDataTable locations = LocationDb.get(new SqlParameter("@pkid", ddt[0].fkLocation));
                if (locations.Count > 0)
                {
                    lir.lineLocation = locations[0].name;
                }
			}

			return lir;
		}

	}
}
