using System;
using System.Windows.Forms;
using Shared.Setup.Forms;

namespace SetupExample
{
	/// <summary>
	/// The setup forms as a setup program shows them: the call managers' page, then the
	/// administrator's page; Next goes on only when the page's fields are valid.
	/// </summary>
	public class SetupExample
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			if (new CMsFormBase().ShowDialog() == DialogResult.OK)
				new CallManagerAuthenticationForm().ShowDialog();
		}
	}
}
