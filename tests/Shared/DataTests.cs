/*
 * Checks the shared data helpers on in-memory values: the SQL text and parameters DbScripts
 * derives from a DataTable, DBTools' fixed-width output, an XML round trip and Converter's
 * fallbacks. phoneMessages builds the table shared by the first two tests, with a read-only id as
 * its key.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using Shared;
using Shared.DB;
using Shared.Serialization;
using Xunit;

namespace Tests.Shared
{
    public class DataTests
    {
        private static DataTable phoneMessages()
        {
            DataTable table = new DataTable("PhoneMessages");
            DataColumn id = table.Columns.Add("id", typeof(int));
            // The read-only id is left out of the insert, whose new value is read back with
            // scope_identity, and as primary key it forms the update's where clause.
            id.ReadOnly = true;
            table.Columns.Add("from", typeof(string));
            table.Columns.Add("text", typeof(string));
            table.PrimaryKey = new[] { id };
            return table;
        }

        [Fact]
        public void DbScriptsBuildInsertUpdateAndParametersFromATable()
        {
            DataTable table = phoneMessages();
            Assert.Equal("insert into [PhoneMessages] ( [from], [text] ) values ( @from, @text ); select scope_identity() id", DbScripts.getInsertSql(table));
            Assert.Equal("update [PhoneMessages] set from = @from, text = @text where 1=1 and (id = @id) ; select cast(@@rowcount as int) updateCount", DbScripts.getUpdateSql(table));

            DataRow row = table.Rows.Add(7, "me", "hello");
            // Parameters cover every column, the key included, named after the columns and in
            // their order.
            Assert.Equal(new[] { "@id=7", "@from=me", "@text=hello" }, Array.ConvertAll(DbScripts.getSqlParameters(row), p => p.ParameterName + "=" + p.Value));

            table.PrimaryKey = new DataColumn[0];
            // Without a primary key the update has no key condition, and getUpdateSql throws.
            Assert.Throws<Exception>(() => DbScripts.getUpdateSql(table));
        }

        [Fact]
        public void DbToolsSerializesATableInFixedWidthColumns()
        {
            DataTable table = phoneMessages();
            table.Rows.Add(1, "a sender longer than its column", "hi");
            // Widths 10 and 4 pad each header and value to its width and cut longer values. The
            // sender becomes "a sender l" and "hi" becomes "hi  ", and each line ends in CRLF.
            Assert.Equal("from      text\r\na sender lhi  \r\n", DBTools.serializeTable(table, new[] { "from", "text" }, new[] { 10, 4 }));
        }

        public class Settings
        {
            public string name;
            public int count;
        }

        [Fact]
        public void XmlSerializerRoundTripsAnObject()
        {
            string xml = XMLSerializer.serialize(new Settings { name = "alert", count = 3 }, typeof(Settings));
            // Any leading byte order mark is trimmed before the string is deserialized.
            Settings back = (Settings)XMLSerializer.deserialize(xml.TrimStart('\uFEFF'), typeof(Settings));
            Assert.Equal("alert", back.name);
            Assert.Equal(3, back.count);
            // A root element other than Settings is rejected with an InvalidOperationException or
            // a subtype of it.
            Assert.ThrowsAny<InvalidOperationException>(() => XMLSerializer.deserialize("<Other/>", typeof(Settings)));
        }

        [Fact]
        public void ConverterFallsBackToTheDefaultOnNullAndBadInput()
        {
            Assert.Equal(5, Converter.intValue(DBNull.Value, 5));
            Assert.Equal(12, Converter.intValue("12", 5));
            // The fallback is used for DBNull, for a decimal string and for a long, while "12"
            // alone parses.
            Assert.Equal(5, Converter.intValue("12.5", 5));
            Assert.Equal(5, Converter.intValue(12L, 5));
            Assert.Equal(0.5f, Converter.floatValue("0.5", 1f));
            Assert.True(Converter.sqlIntValue("x").IsNull);
            Assert.True(Converter.toBool("TRUE", false));
            Assert.True(Converter.toBool("yes", true));
            Assert.False(Converter.toBool(0, true));
            // 1700 lies before the earliest SqlDateTime, 1753, so it becomes SqlDateTime.Null.
            Assert.True(Converter.toSqlDateTime(new DateTime(1700, 1, 1)).IsNull);
            Assert.Equal("", Converter.toString(null));
            Assert.Equal(Guid.Empty, Converter.toGuid(Guid.NewGuid().ToString()));
            Assert.Equal(DBNull.Value, Converter.parseDateTime("not a date"));
            Assert.Equal("alt", Converter.nullValue(DBNull.Value, "alt"));
        }
    }
}
