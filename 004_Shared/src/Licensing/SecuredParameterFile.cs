using System;
using System.Xml;

namespace Shared.Licensing
{
    /// <summary>
    /// Named parameters of one application, written under ROOT_ELEMENT, with the authentication
    /// key that vouches for them.
    /// </summary>
    public class SecuredParameterFile
    {
        public string ROOT_ELEMENT = "securedParameterFile";
        protected XMLParameters xmlParameters_ = new XMLParameters();
        protected string authenticationKey_ = "";
        private string applicationName_;

        public SecuredParameterFile(string applicationName)
        {
            applicationName_ = applicationName;
        }

        public string applicationName
        {
            get
            {
                return applicationName_;
            }
        }

        public XMLParameters xmlParameters
        {
            get
            {
                return xmlParameters_;
            }
        }

        public string authenticationKey
        {
            get
            {
                return authenticationKey_;
            }
        }

        /// <summary>
        /// The authentication key is made by the maker's licensing tool from the parameters, and the
        /// means to verify it is not part of this tree: no file read here is valid.
        /// </summary>
        public bool isValid()
        {
            return false;
        }

        /// <summary>
        /// Reads any root element: its applicationName and authenticationKey attributes, and one
        /// parameter element for each parameter.
        /// </summary>
        public static SecuredParameterFile readXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;

            SecuredParameterFile file = new SecuredParameterFile(root.GetAttribute("applicationName"));
            file.ROOT_ELEMENT = root.Name;
            file.authenticationKey_ = root.GetAttribute("authenticationKey");
            foreach (XmlElement parameter in root.SelectNodes("parameter"))
                file.xmlParameters_.add(parameter.GetAttribute("label"), parameter.GetAttribute("name"), parameter.GetAttribute("value"));
            return file;
        }

        public override string ToString()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(ROOT_ELEMENT);
            root.SetAttribute("applicationName", applicationName_);
            root.SetAttribute("authenticationKey", authenticationKey_);
            for (int i = 0; i < xmlParameters_.count; i++)
            {
                XmlElement parameter = document.CreateElement("parameter");
                parameter.SetAttribute("label", xmlParameters_[i].label);
                parameter.SetAttribute("name", xmlParameters_[i].name);
                parameter.SetAttribute("value", xmlParameters_[i].value);
                root.AppendChild(parameter);
            }
            document.AppendChild(root);
            return document.OuterXml;
        }
    }
}
