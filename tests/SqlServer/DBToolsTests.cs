/*
 * Runs DBTools, DbScripts and the web UI helper against a TDS server that SqlServerHost starts
 * once for the class over a temporary folder. The server is reached through Windows-authenticated
 * (SSPI) connection strings. The fixture creates the database and a Device table with two rows
 * that differ in every nullable and boolean column. The tests read these rows through queries,
 * DataTables and adapters. Since all tests share the database, the ones that need more tables
 * create their own, each under a different name, and none changes Device.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Shared.DB;
using SqlServerStandIn;
using Xunit;

namespace Tests.SqlServer
{
    /// <summary>
    /// The SQL Server stand-in on a free loopback port over a temporary data folder, with a
    /// database holding a few devices; Windows sign-in goes through gss-ntlmssp.
    /// </summary>
    public class SqlServerHost : IDisposable
    {
        /// <summary>
        /// A unique folder per fixture, deleted with its contents on dispose; the backup test also
        /// writes into it.
        /// </summary>
        public readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        public readonly TdsServer server;
        public readonly string serverName;
        public readonly string connectionString;
        /// <summary>
        /// The key of the first Device row, used to select that row in the typed fill test.
        /// </summary>
        public readonly Guid phone = Guid.NewGuid();

        public SqlServerHost()
        {
            // Points NTLM sign-in at a credentials file beside the test assemblies. It is set
            // before the first SSPI connection is opened.
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ntlm_user_file"));
            // Port 0 lets the server pick a free port, which is read back from server.port.
            server = TdsServer.start("127.0.0.1", 0, folder);
            // The "host,port" form is how SqlClient is given a TCP port.
            serverName = "127.0.0.1," + server.port;
            // The database does not exist yet, so this first connection goes to master. The name
            // contains a space, which is why it is bracketed.
            DBTools.executeNonQuery(DBTools.getSSPIConnectionString(serverName, "master"), "create database [CallAlert 1.3]");
            connectionString = DBTools.getSSPIConnectionString(serverName, "CallAlert 1.3", 30);
            DBTools.executeNonQuery(connectionString, "create table Device (pkid uniqueidentifier primary key, name nvarchar(50) not null, "
                + "description nvarchar(100) null, xmlEnabled bit not null, lastSeen datetime null)");
            string insert = "insert into Device values (@pkid, @name, @description, @xmlEnabled, @lastSeen)";
            // The first row has a null description, xmlEnabled true and a lastSeen value. The
            // second has description "lobby", xmlEnabled false and a null lastSeen.
            DBTools.executeNonQuery(connectionString, insert, new SqlParameter("@pkid", phone), new SqlParameter("@name", "SEP000000000001"),
                new SqlParameter("@description", DBNull.Value), new SqlParameter("@xmlEnabled", true), new SqlParameter("@lastSeen", new DateTime(2024, 5, 6, 7, 8, 9)));
            DBTools.executeNonQuery(connectionString, insert, new SqlParameter("@pkid", Guid.NewGuid()), new SqlParameter("@name", "AN000000000002"),
                new SqlParameter("@description", "lobby"), new SqlParameter("@xmlEnabled", false), new SqlParameter("@lastSeen", DBNull.Value));
        }

        public void Dispose()
        {
            server.stop();
            // Drops pooled connections to the stopped server so they are not handed out again.
            SqlConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }
    }

    public class DBToolsTests : IClassFixture<SqlServerHost>
    {
        private readonly SqlServerHost host;

        public DBToolsTests(SqlServerHost host)
        {
            this.host = host;
        }

        [Fact]
        public void InsertsAndUpdatesFromDbScriptsReturnTheNewIdentityAndTheRowCount()
        {
            // The identity starts at 1, so two inserts return 1 and then 2.
            DBTools.executeNonQuery(host.connectionString, "create table Actions (action_id int identity(1,1) primary key, actionLabel nvarchar(100), isActive bit not null)");
            DataTable actions = new DataTable("Actions");
            DataColumn id = actions.Columns.Add("action_id", typeof(int));
            // The key column is read-only and is the primary key, as in a typed data set.
            // getInsertSql and getUpdateSql build their statements from this schema.
            id.ReadOnly = true;
            actions.Columns.Add("actionLabel", typeof(string));
            actions.Columns.Add("isActive", typeof(bool));
            actions.PrimaryKey = new[] { id };

            // the same parameters serve both calls: DBTools copies them into each command
            SqlParameter[] parameters = DbScripts.getSqlParameters(actions.Rows.Add(0, "Mail the desk", true));
            // The insert statement's scalar is the new identity: the same parameters give 1, then
            // 2.
            Assert.Equal(1, DBTools.executeScalar(host.connectionString, DbScripts.getInsertSql(actions), parameters));
            Assert.Equal(2, DBTools.executeScalar(host.connectionString, DbScripts.getInsertSql(actions), parameters));

            DataRow changed = actions.Rows.Add(2, "Page the desk", false);
            // For an update, the scalar is the number of rows changed; here only row 2 matches.
            Assert.Equal(1, DBTools.executeScalar(host.connectionString, DbScripts.getUpdateSql(actions), DbScripts.getSqlParameters(changed)));
            Assert.Equal(1, DBTools.executeNonQuery(host.connectionString, "update Actions set isActive = 0 where action_id = @action_id", new SqlParameter("@action_id", 1)));
            // Parameter names match regardless of case: the text says @ACTION_ID and the parameter
            // is @action_id.
            Assert.Equal("Page the desk", DBTools.executeScalarAsString(host.connectionString, "select actionLabel from Actions where action_id = @ACTION_ID", new SqlParameter("@action_id", 2)));
            // A query that returns no row yields null rather than throwing.
            Assert.Null(DBTools.executeScalarAsString(host.connectionString, "select actionLabel from Actions where action_id = 99"));
            // Row 1 was switched off just above, and row 2 was updated to false, so no active row
            // is left.
            Assert.Equal(0, DBTools.executeScalar(host.connectionString, "select count(*) from Actions where isActive = 1"));
        }

        [Fact]
        public void TablesAndAdaptersSelectByParametersFiltersAndCondition()
        {
            // The parameter name differs in case from the text, and the value differs in case from
            // the stored name. The row is still found.
            DataTable named = DBTools.getDataTable(host.connectionString, "select name, description from Device where name = @name", new SqlParameter("@Name", "sep000000000001"));
            Assert.Equal("SEP000000000001", ((DataRow)Assert.Single(named.Rows))["name"]);

            DataTable all = new DataTable();
            // With only a table name, the adapter selects every row: both Device rows.
            DBTools.getAdapter(host.connectionString, "Device").Fill(all);
            Assert.Equal(2, all.Rows.Count);

            DataTable filtered = new DataTable();
            // A parameter named after a column filters on equality: xmlEnabled false selects the
            // "lobby" row.
            DBTools.getAdapter(host.connectionString, "Device", new SqlParameter("@xmlEnabled", false)).Fill(filtered);
            Assert.Equal("lobby", ((DataRow)Assert.Single(filtered.Rows))["description"]);

            DataTable conditioned = new DataTable();
            // The condition and the parameter must both hold. The named row has a null
            // description, so "is null" gives one row and "is not null" gives none.
            DBTools.getAdapter(host.connectionString, "Device", " description is null ", new SqlParameter("@name", "SEP000000000001")).Fill(conditioned);
            Assert.Single(conditioned.Rows);
            // Clearing the table means the second fill is counted on its own.
            conditioned.Clear();
            DBTools.getAdapter(host.connectionString, "Device", " description is not null ", new SqlParameter("@name", "SEP000000000001")).Fill(conditioned);
            Assert.Empty(conditioned.Rows);
        }

        [Fact]
        public void AFillGivesTheColumnTypesATypedDataSetHolds()
        {
            // The columns are declared beforehand, as a typed data set declares them, so the fill
            // must put values of these types into them.
            DataTable device = new DataTable("Device");
            device.Columns.Add("pkid", typeof(Guid));
            device.Columns.Add("name", typeof(string));
            device.Columns.Add("description", typeof(string)).AllowDBNull = true;
            device.Columns.Add("xmlEnabled", typeof(bool));
            device.Columns.Add("lastSeen", typeof(DateTime));
            DBTools.getAdapter(host.connectionString, "Device", new SqlParameter("@pkid", host.phone)).Fill(device);

            DataRow row = (DataRow)Assert.Single(device.Rows);
            Assert.Equal(host.phone, row["pkid"]);
            // The NULL description arrives as a null column value on the row.
            Assert.True(row.IsNull("description"));
            Assert.Equal(true, row["xmlEnabled"]);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), row["lastSeen"]);

            // Without a schema, the column types come from the server's result: Guid, string,
            // string, bool and DateTime.
            DataTable untyped = DBTools.getDataTable(host.connectionString, "select * from Device");
            Assert.Equal(new[] { typeof(Guid), typeof(string), typeof(string), typeof(bool), typeof(DateTime) },
                new[] { 0, 1, 2, 3, 4 }.Select(i => untyped.Columns[i].DataType));
        }

        [Fact]
        public void AFailedStatementThrowsTheServersMessage()
        {
            // A statement that fails throws SqlException, and its Message carries the server's own
            // text.
            SqlException error = Assert.Throws<SqlException>(() => DBTools.executeNonQuery(host.connectionString, "select * from NoSuchTable"));
            Assert.Contains("no such table: NoSuchTable", error.Message);
        }

        [Fact]
        public void TheDatabaseIsBackedUpAndSetToSimpleRecovery()
        {
            string backup = Path.Combine(host.folder, "CallAlert.bak");
            // The target path is passed already bracketed. The file lands in the fixture folder
            // and must not be empty.
            DBTools.backupDatabaseWithSSPI(host.serverName, "CallAlert 1.3", "[" + backup + "]");
            Assert.True(new FileInfo(backup).Length > 0);

            // This only shows that the call completes without an exception.
            DBTools.setDatabaseToSimpleRecoveryMode(host.connectionString);
        }

        [Fact]
        public void TextBoxesTakeTheCharacterLengthOfTheirColumns()
        {
            // SQL Server's catalog as it describes varchar(30), nvarchar(50) and nvarchar(max) columns
            DBTools.executeNonQuery(host.connectionString, "create table sysobjects (id int, name nvarchar(128))");
            // Types are matched by xtype: 167 is varchar and 231 is nvarchar.
            DBTools.executeNonQuery(host.connectionString, "create table systypes (xtype int, name nvarchar(128), prec int)");
            DBTools.executeNonQuery(host.connectionString, "create table syscolumns (id int, name nvarchar(128), xtype int, length int, prec int)");
            DBTools.executeNonQuery(host.connectionString, "insert into sysobjects values (7, 'Contacts')");
            DBTools.executeNonQuery(host.connectionString, "insert into systypes values (167, 'varchar', 8000), (231, 'nvarchar', 4000)");
            // code is varchar with length 30, giving 30 characters. label is nvarchar with length
            // 100 and prec 50, giving 50 characters. notes has length -1 (max), giving 0, no
            // limit.
            DBTools.executeNonQuery(host.connectionString, "insert into syscolumns values (7, 'code', 167, 30, 30), (7, 'label', 231, 100, 50), (7, 'notes', 231, -1, -1)");
            UserControl page = new UserControl();
            // The text boxes' IDs match the column names, and the helper pairs them by that ID.
            TextBox code = new TextBox { ID = "code" }, label = new TextBox { ID = "label" }, notes = new TextBox { ID = "notes" };
            page.Controls.Add(code);
            page.Controls.Add(label);
            page.Controls.Add(notes);

            // "Contacts" maps through sysobjects to id 7, whose rows in syscolumns give the
            // lengths.
            global::Shared.Web.UI.setTextBoxesMaxLength(page, host.connectionString, "Contacts");

            Assert.Equal(new[] { 30, 50, 0 }, new[] { code.MaxLength, label.MaxLength, notes.MaxLength });
        }
    }
}
