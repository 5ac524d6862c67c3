/*
 * ASP.NET Web Forms helpers: finding a value's row index in a DataView, packing CheckBoxList
 * selections into a bitmask and back, setting TextBox lengths from SQL Server column metadata, and
 * copying DataRow values to and from controls whose ID equals the column name. loadControls and
 * saveControls pair up so a form can be filled from a row and written back.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Shared.Web
{
    public class UI
    {
        public static int getComboIndex(object dataItem, string containerColumnName, System.Data.DataView dataView, string columnName)
        {
            // The text of dataItem's containerColumnName value is searched for in columnName of
            // each view row; the result is that row's position, or -1 if none matches.
            return searchLinear(dataView.GetEnumerator(), columnName, DataBinder.Eval(dataItem, containerColumnName).ToString());
        }

        public static int searchLinear(IEnumerator e, string columnName, string val)
        {
            // Exhaustive search
            int currentIndex = 0;

            while (e.MoveNext())
            {
                // With no column name each item is compared through ToString; otherwise each item
                // must be a DataRowView.
                if (columnName == null)
                {
                    if (e.Current.ToString() == val)
                        return currentIndex;
                }
                else
                {
                    System.Data.DataRowView drv = (System.Data.DataRowView)e.Current;
                    if (drv[columnName].ToString() == val)
                        return currentIndex;
                }

                currentIndex++;
            }
            return -1;
        }

        public static void loadCheckBoxBitmap(CheckBoxList list, long bitmap)
        {
            // Item i follows bit i. Example: bitmap 5, binary 101, selects items 0 and 2 and
            // clears item 1.
            long bitmask = 1;
            for (int i = 0; i < list.Items.Count; i++)
            {
                list.Items[i].Selected = (bitmap & bitmask) > 0;
                bitmask *= 2;
            }
        }

        public static long getCheckBoxBitmapValue(CheckBoxList list)
        {
            long bitmap = 0;
            long bitmask = 1;
            for (int i = 0; i < list.Items.Count; i++)
            {
                // Inverse of loadCheckBoxBitmap: selecting items 0 and 2 yields 5.
                if (list.Items[i].Selected) bitmap |= bitmask;
                bitmask *= 2;
            }
            return bitmap;
        }

        /// <summary>
        /// Sets each TextBox's MaxLength to the declared length in characters of the varchar or
        /// nvarchar column named like its control ID; a max column sets none. Lengths come from the
        /// SQL Server system tables.
        /// </summary>
        public static void setTextBoxesMaxLength(Control page, string sqlConnectString, string tableName)
        {
            string sql = @" select * from syscolumns  inner join sysobjects on syscolumns.id = sysobjects.id  inner join systypes on syscolumns.xtype = systypes.xtype where sysobjects.name = @tableName  and ( systypes.name = 'varchar' or systypes.name = 'nvarchar' ) ";
            System.Data.DataTable dt = Shared.DB.DBTools.getDataTable(sqlConnectString, sql, new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@tableName", tableName) });
            for (int rowIndex = 0; rowIndex < dt.Rows.Count; rowIndex++)
            {
                // A column whose name matches no TextBox ID is ignored.
                Control cntrl = page.FindControl(dt.Rows[rowIndex]["name"].ToString());
                int length = int.Parse(dt.Rows[rowIndex]["prec"].ToString());
                if (cntrl is TextBox && length > 0)
                    ((TextBox)cntrl).MaxLength = length;
            }
        }


        public static void loadControls(System.Data.DataRow row, TemplateControl page)
        {
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                string name = row.Table.Columns[i].ColumnName;
                // Values go in as ToString text, so DBNull shows as an empty string; controls
                // other than TextBox and Label are left alone.
                Control cntrl = page.FindControl(name);
                if (cntrl is TextBox)
                    ((TextBox)cntrl).Text = row[name].ToString();
                else if (cntrl is Label)
                    ((Label)cntrl).Text = row[name].ToString();
            }
        }

        public static void saveControls(System.Data.DataRow row, TemplateControl page)
        {
            for (int i = 0; i < row.Table.Columns.Count; i++)
            {
                string name = row.Table.Columns[i].ColumnName;
                Control cntrl = page.FindControl(name);
                // Only TextBoxes are read back, so Label values filled by loadControls are never
                // written to the row.
                if (cntrl is TextBox)
                    row[name] = ((TextBox)cntrl).Text;
            }
        }

        public static void safeSetSelectedValue(DropDownList list, string newValue, bool selectFirstIfFailed)
        {
            try
            {
                // Setting a value absent from the list throws, which the catch absorbs; the first
                // item is then selected only if asked and the list is not empty.
                list.SelectedValue = newValue;
            }
            catch
            {
                if (selectFirstIfFailed && list.Items.Count > 0) list.SelectedIndex = 0;
            }
        }

        public static object getChildByType(Control parent, Type type, int childNumber)
        {
            ArrayList children = new ArrayList();
            // Only direct children whose type equals type exactly are counted, not subclasses;
            // childNumber is a zero-based index among them, and an index out of range returns
            // null.
            foreach (Object child in parent.Controls)
                if (child.GetType() == type) children.Add(child);
            if (children.Count > childNumber) return children[childNumber];
            return null;
        }

    }
}
