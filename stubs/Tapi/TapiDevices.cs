// Stand-in for Melrono.Tapi.TapiDevices (TAPI, Windows telephony, can't be had here): a web
// control that lists the line devices of linedevices.txt as an HTML list.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Melrono.Tapi
{
    public class TapiDevices : WebControl
    {
        public TapiDevices() : base(HtmlTextWriterTag.Ul)
        {
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (string device in LineDevices.read())
                writer.Write("<li>" + HttpUtility.HtmlEncode(device) + "</li>");
        }
    }
}
