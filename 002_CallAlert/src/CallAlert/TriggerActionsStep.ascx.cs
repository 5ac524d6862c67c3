/*
 * Lets a wizard step assign actions to the current trigger by moving entries between two list
 * boxes: lbLeft holds unassigned actions and lbRight assigned ones. On first load, a trigger id of
 * -1 lists every action on the left. Any other id reads that trigger's action rows and splits them
 * by their isSelected column through load and loadList, and formatRowExpresion builds each item's
 * value and text. The Add and Remove buttons move selected items across, and save writes the right
 * list back for the trigger id shared with TriggerStep.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

namespace CallAlert
{
    public class TriggerActionsStep : System.Web.UI.UserControl
    {
        public ListBox lbLeft;
        public ListBox lbRight;
        public Label lblTest;
        protected Button btnAdd;
        protected Button btnRemove;
        /// <summary>
        /// The wizard's current trigger, which TriggerStep keeps per session; Page_Load and
        /// loadActionsForCurrentTrigger read it.
        /// </summary>
        private static int trigger_id//this is the variable we set so we know when to look up new data
        {
            get { return Modules.TriggerWizard.TriggerStep.trigger_id; }
            set { Modules.TriggerWizard.TriggerStep.trigger_id = value; }
        }
        public static int Trig_id
        {
            get { return trigger_id; }
            set { trigger_id = value; }
        }
	    protected void Page_Load(object sender, EventArgs e)
		{
            if (!IsPostBack)
            {
                lblTest.Text = trigger_id.ToString();
                loadActionsForCurrentTrigger();
            }
        }

        public virtual void load(DataView source, string valueFormat, string textFormat)
        {
            // Rows with isSelected 0 fill the left list and 1 the right, so the source needs an
            // isSelected column.
            loadList(lbLeft, source, "isSelected = 0", valueFormat, textFormat);
            loadList(lbRight, source, "isSelected = 1", valueFormat, textFormat);
        }
        
        private void loadList(ListBox list, DataView source, string filter, string valueFormat, string textFormat)
        {
            list.Items.Clear();
            string rowFilter = source.RowFilter;
            if (rowFilter!="")
            {
                // An existing filter is combined, e.g. "a = 1" becomes "a = 1 and isSelected = 0";
                // it is restored at the end so the second call starts from the caller's filter
                // again.
                source.RowFilter = rowFilter + " and " + filter;
            }
            else
            {
                source.RowFilter = filter;
            }
            source.RowStateFilter = DataViewRowState.CurrentRows;
            for (int i=0; i < source.Count; i++)
            {
                ListItem item = new ListItem();
                item.Value = formatRowExpresion(source[i], valueFormat);
                item.Text = formatRowExpresion(source[i], textFormat);
                list.Items.Add(item);
            }
            source.RowFilter = rowFilter;
        }

        public void loadActionsForCurrentTrigger()
        {
            //Fill in the listBox with the corresponding triggers for the selected TriggerType
            if (trigger_id == -1)
            {
                // For -1 both lists are cleared before the left one is refilled, since there are
                // no assigned rows to read.
                lbLeft.Items.Clear();
                lbRight.Items.Clear();
                // A new trigger has no actions yet: every action is offered in the left list.
                foreach (DataModel.ActionsDs.ActionsRow action in ActionsDb.getAll())
                    lbLeft.Items.Add(new ListItem(action.actionLabel + " - " + getFriendlyActionType(action.actionType), action.action_id.ToString()));
                return;
            }
            DataTable currentActions = TriggerActionsDb.getByTrigger(trigger_id);
            for (int i = 0; i < currentActions.Rows.Count; i++)
            {
                // actionType is overwritten with its display label in this in-memory table before
                // formatting, so the item text shows the label while the value stays action_id.
                currentActions.Rows[i]["actionType"] = getFriendlyActionType(currentActions.Rows[i]["actionType"].ToString());
            }
            load(new DataView(currentActions), "{action_id}", "{actionLabel} - {actionType}");
        }
        
        /// <summary>
        /// Scans the table from Actions.getActionTypes, which is called on every lookup, for a row
        /// whose columnName equals the given type; an unmatched type comes back unchanged.
        /// </summary>
        public static string getFriendlyActionType(string actionTypeName)
        {
            DataTable actionTypes = Actions.getActionTypes();
            for (int i = 0; i < actionTypes.Rows.Count; i++)
            {
                if (actionTypes.Rows[i]["columnName"].ToString() == actionTypeName)
                {
                    return actionTypes.Rows[i]["columnLabel"].ToString();
                }
            }
            return actionTypeName;
        }
           
        private string formatRowExpresion(DataRowView row, string format)
        {
            string res;
            // The pattern matches a brace pair with no braces inside, so "{actionLabel} -
            // {actionType}" gives two matches; braces are stripped to get the column name and
            // every occurrence is replaced, e.g. "Page - Email" for a row holding Page and Email.
            Regex exp = new Regex(@"\{[^{}]*\}");
            MatchCollection matches = exp.Matches(format);
            res = format;
            for (int i = 0; i < matches.Count; i++)
            {
                string columnName = matches[i].ToString().Substring(1, matches[i].ToString().Length-2);
                    res = res.Replace(matches[i].ToString(), row[columnName].ToString());
            }
            return res;
        }

        protected virtual void btnAdd_Click(object sender, EventArgs e)
        {
            moveSelectedItems(lbLeft, lbRight);
        }

        protected virtual void btnRemove_Click(object sender, EventArgs e)
        {
            moveSelectedItems(lbRight, lbLeft);
        }
        
        protected void moveSelectedItems(ListBox sourceListBox, ListBox destinationListBox)
        {
                // SelectedIndex gives the first selected item, and removing it exposes the next,
                // so the loop ends when nothing stays selected; copies are appended unselected to
                // the destination.
                while (sourceListBox.SelectedIndex != -1)
                {
                    ListItem item = new ListItem();

                    item.Value = sourceListBox.SelectedItem.Value;
                    item.Text = sourceListBox.SelectedItem.Text;
                    destinationListBox.Items.Add(item);
                    sourceListBox.Items.RemoveAt(sourceListBox.SelectedIndex);
                }
        }

        #region Methods for Save Trigger
        /// <summary>
        /// The actions in the right list become the current trigger's actions.
        /// </summary>
        public void save()
        {
            // Existing rows for the trigger are removed before each right-list item is added, so
            // the stored set follows the list; left-list entries are not written.
            TriggerActionsDb.removeActionsForTrigger(trigger_id);
            foreach (ListItem item in lbRight.Items)
            {
                TriggerActionsDb.addTriggerAction(trigger_id, int.Parse(item.Value));
            }
        }

        public void saveSelectedActions(object sender, EventArgs e)
        {
            // Reloads both lists from stored data for the current trigger; nothing is written, and
            // moves not yet saved are replaced.
            loadActionsForCurrentTrigger();
        }
        

        #endregion
        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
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
        }
        #endregion
    }
}
