namespace CallAlert
{
    public partial class Phones
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::ComponentArt.Web.UI.TabStrip Tabs;
        protected global::ComponentArt.Web.UI.MultiPage AlertsTabStrip;
        protected global::ComponentArt.Web.UI.PageView PhonesGeneral;
        protected global::System.Web.UI.WebControls.TextBox extensionFilter;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor filterButton;
        protected global::System.Web.UI.HtmlControls.HtmlImage filter;
        protected global::System.Web.UI.WebControls.Label filterLabel;
        protected global::System.Web.UI.WebControls.Label lblEditPhone;
        protected global::System.Web.UI.WebControls.DropDownList cmbPhone;
        protected global::AjaxControlToolkit.ListSearchExtender LSE1;
        protected global::System.Web.UI.WebControls.Label cmbPhoneFeedback;
        protected global::System.Web.UI.WebControls.Label lblLocation;
        protected global::System.Web.UI.WebControls.TextBox txtLocation;
        protected global::System.Web.UI.WebControls.Label lblMedicalInfo;
        protected global::System.Web.UI.WebControls.TextBox txtMedicalInfo;
        protected global::System.Web.UI.WebControls.Label lblMangaer;
        protected global::System.Web.UI.WebControls.TextBox txtManager;
        protected global::System.Web.UI.WebControls.Label lblMiscellaneous;
        protected global::System.Web.UI.WebControls.TextBox txtMiscellaneous;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor savePhoneInfoButton;
        protected global::System.Web.UI.HtmlControls.HtmlImage savePhoneInfo;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor clearDatafieldsButton;
        protected global::System.Web.UI.HtmlControls.HtmlImage clearDatafields;
        protected global::System.Web.UI.WebControls.Image warningImg;
        protected global::System.Web.UI.WebControls.Label errorMessage;
        protected global::AjaxControlToolkit.UpdatePanelAnimationExtender upae;
    }
}
