/*
 * Exercises the shared web controls' code directly, without a browser. A Selector subclass gives
 * AnalogPhonesSelector the page controls it needs, and the tests call its click handler and
 * PhoneTypeEditor's static methods against the real database and the registry key Key. The filter
 * test checks which analog phones get XML turned off and how the pattern and model are stored. The
 * ringer test inserts its own device, lines and schedule, drives RingerControl through reading,
 * single and scheduled changes, and then removes those rows again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AVVID.PhoneControl;
using CallAlert;
using Shared.DB;
using Shared.Logging;
using WebShared.Controls;
using Xunit;

namespace Tests.CallAlert
{
    [Collection("CallAlert")]
    public class WebSharedControlsTests
    {
        /// <summary>
        /// Registry key under which the selector and the phone type editor store their values, such
        /// as "Analog Phones Name", "Analog Phones Model Type" and the xmlEnabledModels list.
        /// </summary>
        private const string Key = @"SOFTWARE\MeldaLor\CallAlert";

        /// <summary>
        /// The selector as its page sets it up, its fields being the page's controls.
        /// </summary>
        private class Selector : AnalogPhonesSelector
        {
            /// <summary>
            /// Without a page, nothing would create these control fields, so the constructor does.
            /// </summary>
            public Selector()
            {
                analogPhoneNamePattern = new System.Web.UI.WebControls.TextBox();
                analogPhonesModelType = new System.Web.UI.WebControls.DropDownList();
            }

            /// <summary>
            /// init runs first because it supplies the connection string and key. The handler is
            /// then called directly with a null sender and empty arguments, after the values a user
            /// would post are set.
            /// </summary>
            public void apply(string models, string names)
            {
                init(Configuration.sqlConnectString, Key);
                analogPhonesModelType.SelectedValue = models;
                analogPhoneNamePattern.Text = names;
                applyAnalogPhoneFilterButton_Click(null, EventArgs.Empty);
            }

            /// <summary>
            /// The model type the list shows once the page binds its controls.
            /// </summary>
            public string shown()
            {
                // DataBind fills the list and settles its selection; a stored model that the list
                // lacks comes back as "0".
                init(Configuration.sqlConnectString, Key);
                analogPhonesModelType.DataBind();
                return analogPhonesModelType.SelectedValue;
            }
        }

        private static string[] analog()
        {
            return DBTools.getDataTable(Configuration.sqlConnectString, "select name from Device where phoneType = 'Analog Phone' and xmlEnabled = 0 order by name")
                .Rows.Cast<DataRow>().Select(r => (string)r["name"]).ToArray();
        }

        [Fact]
        public void AnalogPhonesAreMarkedByModelAndNameAndPhoneTypesApplied()
        {
            // Fresh CM data gives the devices CIPCOPERATOR and SEPAABBCCDDEEFF that the filter
            // assertions rely on.
            Utils.refreshCMData(true);
            // Model 30016 alone marks only CIPCOPERATOR; model 0 means no model criterion, so the
            // next call marks by name only.
            new Selector().apply("30016", "");
            Assert.Equal(new[] { "CIPCOPERATOR" }, analog());
            // The pattern field takes several comma-separated patterns with %. "nothing%" matches
            // no device, so SEPAA% alone decides, and the text is stored in the registry exactly
            // as typed.
            new Selector().apply("0", "SEPAA%, nothing%");
            Assert.Equal(new[] { "SEPAABBCCDDEEFF" }, analog());
            Assert.Equal("SEPAA%, nothing%", global::Shared.Registry.read(Key, "Analog Phones Name", null));

            // Only the models kept for the type take XML; analog phones are left alone.
            PhoneTypeEditor.writeModels(Key, "xmlEnabledModels", new[] { "7" });
            try
            {
                // A stored model that the call manager no longer has shows as no model filter.
                global::Shared.Registry.write(Key, "Analog Phones Model Type", "424242");
                Assert.Equal("0", new Selector().shown());

                // With only model 7 kept, the phone line list holds just 1001 and *55; sorting
                // descending before comparing makes the query's row order irrelevant.
                PhoneTypeEditor.applyPhoneType(Configuration.sqlConnectString, Key, "xmlEnabledModels");
                Assert.Equal(new[] { "1001", "*55" }, Utils.getPhoneLineList("%").Rows.Cast<DataRow>().Select(r => (string)r["lineNumber"]).OrderByDescending(n => n));
                Assert.Equal(new[] { "SEPAABBCCDDEEFF" }, analog());
            }
            finally
            {
                // Restores the three kept models and clears the analog filter, the state the page
                // tests start from.
                PhoneTypeEditor.writeModels(Key, "xmlEnabledModels", new[] { "7", "30006", "30016" });
                new Selector().apply("0", "");
            }
        }

        [Fact]
        public void RingersAreReadAndTurnedOffLineByLineAndBySchedule()
        {
            // Fresh GUIDs keep the inserted device and lines apart from existing rows; the
            // device's pkid ties both lines and the schedule to it.
            Guid phone = Guid.NewGuid(), line1 = Guid.NewGuid(), line2 = Guid.NewGuid();
            DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into Device (pkid, name, tkModel, tkclass, ctiID) values (@p, 'SEP001122334455', 7, 1, 1)", new SqlParameter("@p", phone));
            DBTools.executeNonQuery(Configuration.sqlConnectString, "insert into PhonesLinesV values (@k1, '2001', @p, @l1, 1, 1); insert into PhonesLinesV values (@k2, '2002', @p, @l2, 1, 1); "
                + "insert into SchedulesPhones values (7, @p, @l2)",
                new SqlParameter("@k1", Guid.NewGuid()), new SqlParameter("@k2", Guid.NewGuid()), new SqlParameter("@p", phone), new SqlParameter("@l1", line1), new SqlParameter("@l2", line2));
            try
            {
                // Lines can be fetched by numbers or by a where clause; the second form must
                // return exactly line2, compared as strings so the GUID types need not match.
                Assert.Equal(2, RingerControl.getPhoneLines(Configuration.sqlConnectString, "2001", "2002", null).Length);
                Assert.Equal(line2.ToString(), RingerControl.getPhoneLines(Configuration.sqlConnectString, "lineNumber = '2002'").Single().line_guid.ToString());

                // The settings depend on the version string: "3.1" gives cm31Disable, and asking
                // for true on "10.0" throws a plain Exception.
                RingerSettings off = RingerControl.getRingerSettings(false, "4.0", "2");
                Assert.Equal(RingerSettings.cm31Disable, RingerControl.getRingerSettings(false, "3.1", null));
                Assert.Throws<Exception>(() => RingerControl.getRingerSettings(true, "10.0", null));

                // A change resets the phone; setting it again changes nothing.
                Assert.Equal(1, RingerControl.setRingerStatus(Configuration.sqlConnectString, new PhoneLineIdentifier(phone.ToString(), line1.ToString()), off, "SEP001122334455",
                    null, Configuration.axlCallManagers, Configuration.cmAdminUser, Configuration.cmAdminPassword, new NullLogger(), true, false, true, "10.0"));
                // The second identical call returns 0, so the result counts changes made, not
                // calls.
                Assert.Equal(0, RingerControl.setRingerStatus(Configuration.sqlConnectString, new PhoneLineIdentifier(phone.ToString(), line1.ToString()), off, "SEP001122334455",
                    null, Configuration.axlCallManagers, Configuration.cmAdminUser, Configuration.cmAdminPassword, new NullLogger(), true, false, true, "10.0"));

                RingerControl.setMultipleRingerStatus(Configuration.sqlConnectString, 7, off, null, Configuration.axlCallManagers, Configuration.cmAdminUser, Configuration.cmAdminPassword,
                    new NullLogger(), true, false, true, "10.0");
                DataTable status = RingerControl.getRingerStatus(Configuration.sqlConnectString, "2001", "2002");
                // Every returned row's ringSettingActive must equal the numeric value of off.
                Assert.All(status.Rows.Cast<DataRow>(), r => Assert.Equal((int)off, Convert.ToInt32(r["ringSettingActive"])));
            }
            finally
            {
                // Empties PhonesLinesV and SchedulesPhones and removes the inserted device, even
                // when an assertion above failed.
                DBTools.executeNonQuery(Configuration.sqlConnectString, "delete from PhonesLinesV; delete from SchedulesPhones; delete from Device where pkid = @p", new SqlParameter("@p", phone));
            }
        }
    }
}
