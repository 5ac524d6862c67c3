using System;

namespace Shared.Licensing
{
    /// <summary>
    /// Secured parameter file with root element "license": the terms one application runs under.
    /// </summary>
    public class License : SecuredParameterFile
    {
        public License(string applicationName, params XMLParameter[] parameters)
            : base(applicationName)
        {
            ROOT_ELEMENT = "license";
            foreach (XMLParameter parameter in parameters)
                xmlParameters_.add(parameter);
        }

        /// <summary>
        /// Throws when the license names another application, has expired (when checkExpiration is
        /// set and it has an expiration date) or fails isValid.
        /// </summary>
        public void check(string currentApplicationName, bool checkExpiration)
        {
            if (applicationName != currentApplicationName)
                throw new Exception("The license is not for " + currentApplicationName);

            if (checkExpiration && xmlParameters_["expirationDate"] != null && xmlParameters_["expirationDate"].value != ""
                && DateTime.Parse(xmlParameters_["expirationDate"].value) < DateTime.Today)
                throw new Exception("The license expired on " + xmlParameters_["expirationDate"].value + ".");

            if (!isValid())
                throw new Exception("The license is not valid.");
        }

        /// <summary>
        /// Parses generic secured-file XML into a License, as VersionFile.readXmlAsVersionFile does.
        /// </summary>
        public static License readXmlAsLicense(string xml)
        {
            SecuredParameterFile generalFile = SecuredParameterFile.readXml(xml);

            License license = new License(generalFile.applicationName);
            for (int i = 0; i < generalFile.xmlParameters.count; i++)
                license.xmlParameters.add(generalFile.xmlParameters[i]);
            license.authenticationKey_ = generalFile.authenticationKey;

            return license;
        }
    }
}
