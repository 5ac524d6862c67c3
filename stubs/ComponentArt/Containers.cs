// Stand-ins for the ComponentArt.Web.UI containers (the real library can't be had here): TabStrip,
// ToolBar, Menu, Dialog and PageView render what is written inside them in a div; MultiPage shows
// only its selected PageView.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    [ParseChildren(false), PersistChildren(true)]
    public class TabStrip : WebControl
    {
        public TabStrip() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class ToolBar : WebControl
    {
        public ToolBar() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class Menu : WebControl
    {
        public Menu() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class Dialog : WebControl
    {
        public Dialog() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class PageView : WebControl
    {
        public PageView() : base(HtmlTextWriterTag.Div)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class MultiPage : WebControl
    {
        public MultiPage() : base(HtmlTextWriterTag.Div)
        {
        }

        /// <summary>The PageView shown, counted among the PageViews inside; 0 unless set.</summary>
        public int SelectedIndex
        {
            get { return ViewState["SelectedIndex"] == null ? 0 : (int)ViewState["SelectedIndex"]; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int index = 0;
            foreach (Control child in Controls)
            {
                if (!(child is PageView))
                    continue;
                if (index == SelectedIndex)
                    child.RenderControl(writer);
                index++;
            }
        }
    }
}
