/*
 * A SecuredParameterFile whose root element is "version", carrying versionString and releaseDate
 * parameters. readXmlAsVersionFile parses XML through the base reader, then copies every parameter
 * and the authentication key into a new VersionFile; check then confirms the file belongs to the
 * running application and passes isValid.
 */
using System;

namespace Shared.Licensing
{
    public class VersionFile : SecuredParameterFile
    {
        public VersionFile(string applicationName)
            : base(applicationName)
        {
            ROOT_ELEMENT = "version";
        }

        public VersionFile(string applicationName, string versionString, string releaseDate)
            : base(applicationName)
        {
            ROOT_ELEMENT = "version";
            xmlParameters_.add("Version String", "versionString", versionString);
            xmlParameters_.add("Release Date", "releaseDate", releaseDate);
        }

        public void check(string currentApplicationName)
        {
            // The name check runs first, so a file for another application fails with this message
            // before validity is tested.
            if (applicationName != currentApplicationName)
                throw new Exception("The version file is not for " + currentApplicationName);

            if (!isValid())
                throw new Exception("The version file is not valid.");
        }

        public string versionString
        {
            get
            {
                return xmlParameters_["versionString"].value;
            }
        }

        public string releaseDate
        {
            get
            {
                return xmlParameters_["releaseDate"].value;
            }
        }

        public static VersionFile readXmlAsVersionFile(string xml)
        {
            SecuredParameterFile generalFile = SecuredParameterFile.readXml(xml);

            // The one-argument constructor adds no parameters, so the copy loop below does not
            // duplicate versionString or releaseDate.
            VersionFile versionFile = new VersionFile(generalFile.applicationName);
            for (int i = 0; i < generalFile.xmlParameters.count; i++)
                versionFile.xmlParameters.add(generalFile.xmlParameters[i]);
            versionFile.authenticationKey_ = generalFile.authenticationKey;

            return versionFile;
        }
    }
}
