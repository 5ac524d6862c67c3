// Stand-ins for the AjaxControlToolkit extenders the pages declare (the real toolkit can't be had
// here): plain controls that add no behaviour and render nothing. TargetControlID only holds the
// ID the markup names.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ValidatorCalloutExtender : Control
    {
        public string TargetControlID { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class UpdatePanelAnimationExtender : Control
    {
        public string TargetControlID { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    public class ListSearchExtender : Control
    {
        public string TargetControlID { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
