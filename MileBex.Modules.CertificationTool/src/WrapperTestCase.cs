/*
 * Loads a profile certification file and returns its EEP part. A failed load leaves the static
 * result null, and the catch turns the resulting exception into a null return.
 */
using System.Xml.Serialization;

namespace MileBex.Modules.CertificationTool
{
	public class WrapperTestCase
    {
        public WrapperTestCase() { }

        public ProfileCertificationEEP XMLTestCase(string File)
        {
            LoadProfileCertificationXML loader = new LoadProfileCertificationXML();
            loader.LoadXMLFile(File);

            try
            {
                return LoadProfileCertificationXML.profileCertification.EEP;
            }
            catch
            {
                return null;
            }
        }
    }
}
