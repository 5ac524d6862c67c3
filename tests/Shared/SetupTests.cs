/*
 * Covers the setup helpers that edit files and forms. WebConfig adds, changes and deletes
 * appSettings keys and sets the authentication mode, and each change is read back through a new
 * WebConfig to show it reached the file. XmlUtils reads attributes and child texts with defaults,
 * and changes existing attributes. Forms.UI copies fields tagged Configurable into controls of the
 * same name and back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Shared.Setup;
using Xunit;

namespace Tests.Shared
{
    public class SetupTests
    {
        [Fact]
        public void WebConfigAddsChangesAndDeletesAppSettingsInTheFile()
        {
            // GetTempFileName creates an empty file. It is overwritten with a minimal
            // configuration: one key, plus an empty system.web element.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<configuration><appSettings><add key=\"a\" value=\"1\"/></appSettings><system.web/></configuration>");

            // Each call uses its own instance, so every change must be saved to the file before
            // the next instance reads it.
            new WebConfig(path).modifyWebConfigKey("a", "2");
            // A key that is not there yet is added rather than refused.
            new WebConfig(path).modifyWebConfigKey("b", "3");
            WebConfig config = new WebConfig(path);
            Assert.Equal("2", config.getWebConfigKey("a", null));
            Assert.Equal("3", config.getWebConfigKey("b", null));

            config.deleteWebConfigKey("a");
            config.setAuthentication("Forms");
            string text = File.ReadAllText(path);
            // After the delete, the default argument is what comes back.
            Assert.Equal("none", new WebConfig(path).getWebConfigKey("a", "none"));
            // setAuthentication writes an authentication element carrying the mode as an
            // attribute.
            Assert.Contains("<authentication mode=\"Forms\" />", text);
            // Single on a string asserts one character: b is still "3" after a was deleted.
            Assert.Single(new WebConfig(path).getWebConfigKey("b", null));
        }

        [Fact]
        public void XmlUtilsReadDefaultsWhenAbsentAndThrowWhenUnparsable()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<phone id=\"x\" lines=\"2\"><name>SEP1</name><count>4</count><empty/></phone>");
            XmlElement phone = document.DocumentElement;

            // A present attribute is parsed as a number; a missing one returns the default, here
            // 9.
            Assert.Equal(2, XmlUtils.getNodeAttributeAsInt(phone, "lines", 0));
            Assert.Equal(9, XmlUtils.getElementAttributeAsInt(phone, "missing", 9));
            Assert.Equal("SEP1", XmlUtils.getChildNodeInnerText(phone, "name", null));
            // An element that exists but is empty yields an empty string; the default only applies
            // when the element is absent.
            Assert.Equal("", XmlUtils.getChildNodeInnerText(phone, "empty", "d"));
            Assert.Equal(4, XmlUtils.getChildNodeInnerInt(phone, "count", 0));
            Assert.Equal(Guid.Empty, XmlUtils.getChildNodeInnerGuid(phone, "empty", Guid.Empty));
            // An attribute that is present but is not a GUID throws rather than falling back to
            // the default.
            Assert.ThrowsAny<FormatException>(() => XmlUtils.getNodeAttributeAsGuid(phone, "id", Guid.Empty));

            // setNodeAttribute changes an existing attribute of the named element. A missing
            // attribute or element throws rather than being added.
            XmlUtils.setNodeAttribute(document, "phone", "lines", "3");
            Assert.Equal("3", phone.GetAttribute("lines"));
            Assert.Throws<Exception>(() => XmlUtils.setNodeAttribute(document, "phone", "nope", "1"));
            Assert.Throws<Exception>(() => XmlUtils.setNodeAttribute(document, "nothing", "lines", "1"));
        }

        /// <summary>
        /// This attribute class is private to the test, so the UI helpers can only recognise tagged
        /// fields by the attribute's name.
        /// </summary>
        private class ConfigurableAttribute : Attribute { }

        private class Settings
        {
            [Configurable] public string server = "cm1";
            [Configurable] public string mode = "5.x";
            /// <summary>
            /// This untagged field is neither loaded nor saved, so its control stays empty and the
            /// field keeps its value.
            /// </summary>
            public string other = "untagged";
        }

        [Fact]
        public void FormsUiLoadsAndSavesTaggedFieldsByControlName()
        {
            Form form = new Form();
            ComboBox mode = new ComboBox { Name = "mode" };
            mode.Items.AddRange(new object[] { "4.x", "5.x" });
            TextBox server = new TextBox { Name = "server" }, other = new TextBox { Name = "other" };
            form.Controls.AddRange(new Control[] { server, mode, other });
            Settings settings = new Settings();

            global::Shared.Forms.UI.loadControls(form, settings);
            Assert.Equal("cm1", server.Text);
            // "5.x" is item 1 of the combo box.
            Assert.Equal(1, mode.SelectedIndex);
            Assert.Equal("", other.Text);

            server.Text = "cm2";
            // "9.x" is not in the list, and with true the selection falls back to the first item,
            // "4.x", which is then saved.
            global::Shared.Forms.UI.safeSetSelectedValue(mode, "9.x", true);
            global::Shared.Forms.UI.saveControls(form, settings);
            Assert.Equal("cm2", settings.server);
            Assert.Equal("4.x", settings.mode);
            Assert.Equal("untagged", settings.other);
        }
    }
}
