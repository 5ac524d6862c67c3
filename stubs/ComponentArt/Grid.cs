// Stand-in for the ComponentArt.Web.UI Grid (the real library can't be had here): shows its
// DataSource (a DataTable, a DataView, or a DataSet's first table) as a plain HTML table, one
// column per data column. What DataBind took is kept in view state, so the grid still shows it on
// postbacks that don't bind again.
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    public class Grid : WebControl
    {
        public Grid() : base(HtmlTextWriterTag.Table)
        {
        }

        public object DataSource { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            DataView view = toView(DataSource);
            if (view == null)
            {
                ViewState["columns"] = null;
                ViewState["rows"] = null;
                return;
            }
            string[] columns = new string[view.Table.Columns.Count];
            for (int c = 0; c < columns.Length; c++)
                columns[c] = view.Table.Columns[c].ColumnName;
            string[][] rows = new string[view.Count][];
            for (int r = 0; r < rows.Length; r++)
            {
                rows[r] = new string[columns.Length];
                for (int c = 0; c < columns.Length; c++)
                    rows[r][c] = Convert.ToString(view[r][c]);
            }
            ViewState["columns"] = columns;
            ViewState["rows"] = rows;
        }

        private static DataView toView(object source)
        {
            if (source is DataSet set)
                return set.Tables.Count > 0 ? set.Tables[0].DefaultView : null;
            if (source is DataTable table)
                return table.DefaultView;
            return source as DataView;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string[] columns = (string[])ViewState["columns"];
            string[][] rows = (string[][])ViewState["rows"];
            if (columns == null)
                return;
            writer.Write("<tr>");
            foreach (string column in columns)
                writer.Write("<th>" + HttpUtility.HtmlEncode(column) + "</th>");
            writer.Write("</tr>");
            foreach (string[] row in rows)
            {
                writer.Write("<tr>");
                foreach (string cell in row)
                    writer.Write("<td>" + HttpUtility.HtmlEncode(cell) + "</td>");
                writer.Write("</tr>");
            }
        }
    }
}
