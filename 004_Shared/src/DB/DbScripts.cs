/*
 * Builds parameterized SQL Server update and insert statements from a DataTable's schema, plus the
 * parameter array for one DataRow. Each parameter is named "@" plus its column name, so the text
 * from getUpdateSql or getInsertSql binds by name to the output of getSqlParameters. Read-only
 * columns are left out of the set and insert lists, while getSqlParameters covers every column, so
 * a key column skipped in the set list still supplies its where-clause value.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Shared.DB
{
    public class DbScripts
    {
        public static string getUpdateSql(System.Data.DataTable table)
        {
            // Only a single-column key gets past this check; for key Id the where clause becomes
            // "1=1 and (Id = @Id)".
            if (table.PrimaryKey.Length != 1)
                throw new Exception("Does not support tables with complex primary keys (yet)");

            return getUpdateSql(table, getWhereByPrimaryKey(table));
        }

        // Creates a where clause of the form: "1=1 and (KeyColumnName1 = @KeyColumnName1) and (KeyColumnName2 = @KeyColumnName2) ..."
        private static string getWhereByPrimaryKey(System.Data.DataTable table)
        {
            // Seeding with "1=1" lets every key term begin with " and " without a first-item test.
            string where = "1=1";
            foreach(System.Data.DataColumn c in table.PrimaryKey)
                where += " and (" + c.ColumnName + " = @" + c.ColumnName + ")";
            return where;
        }

        public static string getUpdateSql(System.Data.DataTable table, string whereClause)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("update [" + table.TableName + "] set ");

            bool notFirst = false;
            foreach (System.Data.DataColumn column in table.Columns)
            {
                // Read-only columns are skipped, and notFirst puts a comma only between emitted
                // items.
                if (!column.ReadOnly)
                {
                    if (notFirst) sb.Append(", ");
                    sb.Append(column.ColumnName + " = @" + column.ColumnName);
                    notFirst = true;
                }
            }
            // The trailing select returns the affected row count as updateCount, so 0 tells the
            // caller no row matched.
            sb.Append(" where " + whereClause + " ; select cast(@@rowcount as int) updateCount");
            return sb.ToString();
        }

        public static string getInsertSql(System.Data.DataTable table)
        {
            System.Text.StringBuilder columns = new System.Text.StringBuilder();
            System.Text.StringBuilder parameters = new System.Text.StringBuilder();

            bool notFirst = false;
            foreach (System.Data.DataColumn column in table.Columns)
            {
                if (!column.ReadOnly)
                {
                    if (notFirst)
                    {
                        columns.Append(", ");
                        parameters.Append(", ");
                    }
                    columns.Append("[" + column.ColumnName + "]");
                    parameters.Append("@" + column.ColumnName);
                    notFirst = true;
                }
            }

            return string.Format("insert into [{0}] ( {1} ) values ( {2} ); select scope_identity() id", table.TableName, columns.ToString(), parameters.ToString());
        }

        public static SqlParameter[] getSqlParameters(System.Data.DataRow row)
        {
            System.Data.DataColumnCollection columns = row.Table.Columns;
            SqlParameter[] parameters = new SqlParameter[columns.Count];
            for (int i = 0; i < columns.Count; i++)
                parameters[i] = new SqlParameter("@" + columns[i].ColumnName, row[columns[i].ColumnName]);

            return parameters;
        }
    }
}
