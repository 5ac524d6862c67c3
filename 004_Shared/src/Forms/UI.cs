/*
 * Copies values between a data object's fields and the form controls that have the same Name.
 * Fields come from Shared.Reflection.getFields, filtered by an attribute type name. The
 * two-argument overloads default that name to "ConfigurableAttribute". Only the form's direct
 * Controls collection is searched, so controls inside panels or group boxes are not matched.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Shared.Forms
{
	public class UI
	{
		public static void loadControls(Form form, object dataSource)
		{
			loadControls(form, dataSource, "ConfigurableAttribute");
		}
		
		public static void loadControls(Form form, object dataSource, string attributeType)
		{
			FieldInfo[] fields = Shared.Reflection.getFields(dataSource, attributeType);
			foreach (FieldInfo field in fields)
			{
				foreach (Control control in form.Controls)
				{
					if (field.Name == control.Name)
					{
						if (control is TextBox)
						{
							control.Text = field.GetValue(dataSource).ToString();
						}
						else if (control is ComboBox)
						{
							UI.safeSetSelectedValue((ComboBox)control, field.GetValue(dataSource).ToString(), true);
						}
					}
				}
			}
		}
		
		public static void saveControls(Form form, object dataSource)
		{
			saveControls(form, dataSource, "ConfigurableAttribute");
		}
		
		public static void saveControls(Form form, object dataSource, string attributeType)
		{
			FieldInfo[] fields = Shared.Reflection.getFields(dataSource, attributeType);
			foreach (FieldInfo field in fields)
			{
				foreach (Control control in form.Controls)
				{
					if (field.Name == control.Name)
					{
						if ((control is TextBox) || (control is ComboBox))
						{
							// The control's text is stored as a string, so any matched field must
							// accept a string value.
							field.SetValue(dataSource, control.Text);
						}
					}
				}
			}
		}

		public static void safeSetSelectedValue(ComboBox list, string newValue, bool selectFirstIfFailed)
		{
			for (int i=0; i<list.Items.Count; i++)
			{
				// Items are compared by ToString(), so LabeledGuid items match on their label.
				if (list.Items[i].ToString() == newValue)
				{
					list.SelectedIndex = i;
					return;
				}
			}

			// When nothing matches, the first item is chosen if that is allowed and the list is
			// not empty. Otherwise the current selection stays as it is.
			if (selectFirstIfFailed && list.Items.Count > 0)
			{
				list.SelectedIndex = 0;
			}
		}
	}
}
