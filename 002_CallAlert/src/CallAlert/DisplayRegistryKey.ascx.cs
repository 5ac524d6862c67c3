/*
 * A user control that lists every value under a local machine registry key in a grid and masks
 * named values. It shows them only for a session that has an entry under CURRENT_USER_KEY. The key
 * path and the masked names start with defaults and are replaced by init, which has to run before
 * Load for Page_Load to use them.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Shared.Web;
using ComponentArt.Web.UI;
using Microsoft.Win32;

namespace CallAlert
{
  /// <summary>
  ///		Summary description for DisplayRegistryKey.
  /// </summary>
  public partial class DisplayRegistryKey : System.Web.UI.UserControl
  {
    protected string registryKey_ = "SOFTWARE\\MeldaLor\\CallAlert";
    private string[] fieldsToHide_ = new string[]{ "cmAdminNTPassword", "cmAdminPassword"};

    public static string CURRENT_USER_KEY = "CURRENT_USER_KEY";

    protected System.Web.UI.WebControls.DataList registryValueList;
    protected Microsoft.Win32.RegistryKey key;
    protected ComponentArt.Web.UI.Grid Grid1;

    protected ComponentArt.Web.UI.ClientTemplate keyTemplate;
    protected ComponentArt.Web.UI.ClientTemplate valueTemplate;

    /// <summary>
    /// Replaces both defaults; calling it with no field names leaves an empty array, so nothing is
    /// masked.
    /// </summary>
    public void init(string registryKey, params string[] fieldsToHide) {
      fieldsToHide_ = fieldsToHide;  
      registryKey_ = registryKey;
    }

    void Page_Load(object sender, EventArgs e)
    {
      if (registryKey_ == null) 
        throw new Exception("Please specify the registry key as an attribute");
      
      System.Data.DataTable tempTable = new System.Data.DataTable();
      tempTable.Columns.Add("key");
      tempTable.Columns.Add("value");

      // Without that session entry, the grid gets a single placeholder row instead of registry
      // data.
      if (Session[CURRENT_USER_KEY] != null) {
        // CreateSubKey opens the key with write access and creates it if absent, so a missing key
        // shows as an empty grid.
        key = Registry.LocalMachine.CreateSubKey(registryKey_);
        string[] keys = key.GetValueNames();
        for (int i = 0; i < keys.Count(); i++) {
          System.Data.DataRow row = tempTable.NewRow();
          row["key"] = keys[i];
          row["value"] = getFieldValue(keys[i]);
          tempTable.Rows.Add(row);
        }
        key.Close();
      } else { // Session key is null
        System.Data.DataRow row = tempTable.NewRow();
          row["key"] = "Not Available.";
          row["value"] = "Please login to view this table.";
          tempTable.Rows.Add(row);
      }

      Grid1.DataSource = tempTable;
      Grid1.DataBind();
    }

    protected string getFieldValue(string fieldName) {
      bool fieldIsToBeHidden = false;
      if (fieldsToHide_ != null) {
        for (int i = 0; i < fieldsToHide_.Length; i++) {
          // Names are compared case-insensitively, so cmAdminPassword also hides CMADMINPASSWORD.
          if (fieldsToHide_[i].ToLower() == fieldName.ToLower()) {
            fieldIsToBeHidden = true;
            break;
          }
        }
      }

      if (fieldIsToBeHidden) {
        return "*****";
      } else {
        // Opens the key again for each value, separately from the key held by Page_Load.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryKey_))
          return key.GetValue(fieldName).ToString();
      }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
      
      InitializeComponent();
      base.OnInit(e);
    }

    private void InitializeComponent()
    {
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }
} 
