using System;
using System.Collections.Generic;
using System.Data;

namespace Shared.DB
{
    public class Synchronize
    {
        /// <summary>
        /// Replaces the rows of destinationTable with those of sourceTable (a four-part name
        /// through a linked server is fine), copying the columns the two have in common.
        /// </summary>
        public static void synchronizeTables(string sqlConnectString, string sourceTable, string destinationTable)
        {
            DataTable source = DBTools.getDataTable(sqlConnectString, "select top 0 * from " + sourceTable);
            List<string> columns = new List<string>();
            foreach (DataColumn column in DBTools.getDataTable(sqlConnectString, "select top 0 * from [" + destinationTable + "]").Columns)
                if (source.Columns.Contains(column.ColumnName))
                    columns.Add("[" + column.ColumnName + "]");

            string list = String.Join(", ", columns.ToArray());
            DBTools.executeNonQuery(sqlConnectString, "delete from [" + destinationTable + "]; insert into [" + destinationTable + "] (" + list + ") select " + list + " from " + sourceTable);
        }
    }
}
