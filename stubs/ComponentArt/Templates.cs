// Stand-ins for the ComponentArt.Web.UI templates (the real library can't be had here):
// ClientTemplate and NavigationCustomTemplate are declared by the pages but nothing uses them;
// they render nothing.
using System;
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    [ParseChildren(false), PersistChildren(true)]
    public class ClientTemplate : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class NavigationCustomTemplate : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
