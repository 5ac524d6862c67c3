using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;

/// <summary>
/// Handler shape for the add and remove notifications; they carry no arguments, so listeners must
/// read the lists themselves.
/// </summary>
public delegate void buttonClick();

namespace WebShared.Controls
{
    /// <summary>
    /// Two-list picker: rows with isSelected = 0 go to the left list, rows with isSelected = 1 go
    /// to the right, and the buttons move highlighted items between them.
    /// </summary>
    public class ListSelector : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label label2;

        public System.Web.UI.WebControls.ListBox lbLeft;
        public System.Web.UI.WebControls.ListBox lbRight;

        protected System.Web.UI.WebControls.Button btnAdd;
        protected System.Web.UI.WebControls.Button btnRemove;
        
        protected System.Web.UI.WebControls.Panel upDownButtonsPanel;
        protected System.Web.UI.WebControls.Button upButton;
        protected System.Web.UI.WebControls.Button downButton;

        public event buttonClick addClick;

        public event buttonClick removeClick;

        public string caption;

        /// <summary>
        /// Reads come from session state, not from the child controls, so the value survives
        /// postbacks; it defaults to true when nothing was stored.
        /// </summary>
        public bool enabled
        {
            get
            {
                return Shared.Converter.toBool(Session[this.UniqueID + ":Enabled"], true);
            }

            set
            {
                lbLeft.Enabled = value;
                lbRight.Enabled = value;
                btnAdd.Enabled = value;
                btnRemove.Enabled = value;
                // Keyed by UniqueID so several instances on one page keep separate flags.
                Session[this.UniqueID + ":Enabled"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.DataBind();
                // Set after DataBind so binding cannot make the panel visible again on the first
                // request.
                upDownButtonsPanel.Visible = false;
            }
        }

        public virtual void load(DataView source, string valueFormat, string textFormat)
        {
            //
            // unselected rows go in the left list, selected rows in the right list
            //
            loadList(this.lbLeft, source, "isSelected = 0", valueFormat, textFormat);
            loadList(this.lbRight, source, "isSelected = 1", valueFormat, textFormat);
        }

        /// <summary>
        /// Filters the view temporarily, copies matching rows into the list, then restores the
        /// caller's RowFilter so the same view can be used for the other list.
        /// </summary>
        private void loadList(ListBox list, DataView source, string filter, string valueFormat, string textFormat)
        {
            list.Items.Clear();
            string initialFilter = source.RowFilter;
            // Any existing filter is kept, in parentheses, and narrowed with "and"; an empty
            // RowFilter takes the new filter alone.
            if (initialFilter != "")
                source.RowFilter = "(" + initialFilter + ") and " + filter;
            else
                source.RowFilter = filter;
            // Only current rows are listed, so rows deleted from the table are left out.
            source.RowStateFilter = DataViewRowState.CurrentRows;

            for (int i = 0; i < source.Count; i++)
            {
                ListItem li = new ListItem();
                li.Value = formatRowExpresion(source[i], valueFormat);
                li.Text = formatRowExpresion(source[i], textFormat);
                list.Items.Add(li);
            }

            // Restored even when nothing matched; an exception in the loop would leave the
            // combined filter in place.
            source.RowFilter = initialFilter;
        }
        
        /// <summary>
        /// Replaces every {field} token with that column's value; for "{name} ({enum})" and a row
        /// with name "A" and enum 5 this gives "A (5)". A token that is not a column makes the row
        /// lookup throw.
        /// </summary>
        private string formatRowExpresion(DataRowView row, string format)
        {
            string retValue;

            Regex MyReg = new Regex(@"\{[^{}]*\}");
            MatchCollection formatMatchCollection = MyReg.Matches(format);
            retValue = format;
            for (int i = 0; i < formatMatchCollection.Count; i++)
            {
                // Drops the surrounding braces to get the column name.
                string fieldName = formatMatchCollection[i].ToString().Substring(1, formatMatchCollection[i].ToString().Length - 2);
                retValue = retValue.Replace(formatMatchCollection[i].ToString(), row[fieldName].ToString());
            }

            return retValue;
        }

        protected virtual void btnAdd_Click(object sender, EventArgs e)
        {
            //
            // move all selected items from the 1st to the 2nd list (keeping the original order)
            //
            moveSelectedItems(this.lbLeft, this.lbRight);

            //
            // notify anyone who cares that something has changed by firing the 'addClick' event.
            //
            if (addClick != null)
                addClick();
        }

        protected virtual void btnRemove_Click(object sender, EventArgs e)
        {
            //
            // move all selected items from the 2nd to the 1st list (keeping the original order)
            //
            moveSelectedItems(this.lbRight, this.lbLeft);
            
            //
            // notify anyone who cares that something has changed by firing the 'removeClick' event.
            //
            if (removeClick != null)
                removeClick();
        }

        protected void moveSelectedItems(ListBox sourceListBox, ListBox destinationListBox)
        {
            // Each removal changes SelectedIndex to the next highlighted item, so the loop runs
            // until none is left; items are appended in source order.
            while (sourceListBox.SelectedIndex != -1)
            {
                // A new item is built rather than moving the existing one, so its selection state
                // does not carry over into the destination list.
                ListItem li = new ListItem();
                li.Value = sourceListBox.SelectedItem.Value;
                li.Text = sourceListBox.SelectedItem.Text;
                
                destinationListBox.Items.Add(li);
                sourceListBox.Items.RemoveAt(sourceListBox.SelectedIndex);
            }
        }

        protected virtual void upButton_Click(object sender, EventArgs e)
        {
        }

        protected virtual void downButton_Click(object sender, EventArgs e)
        {
        }

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
