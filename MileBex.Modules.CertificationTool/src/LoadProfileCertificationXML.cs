/*
 * Reads a profile certification XML file into a static property through XmlSerializer; any
 * failure, such as a missing file or mismatched XML, sets the property to null instead of
 * throwing.
 */
using System.IO;
using System.Xml.Serialization;

namespace MileBex.Modules.CertificationTool
{
    public class LoadProfileCertificationXML
    {
        /// <summary>
        /// Static, so each load replaces the value every caller sees.
        /// </summary>
        public static ProfileCertification profileCertification { get; set; }

        public void LoadXMLFile(string File)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ProfileCertification));

                using (FileStream fs = new FileStream(File, System.IO.FileMode.Open, FileAccess.Read))
                {
                    profileCertification = (ProfileCertification)serializer.Deserialize(fs);

                }

            }
            catch 
            {
                profileCertification = null;
            }
        }

    }
}
