using System;
using System.Xml;

namespace MileBex.Modules.EEP.Services
{
    public  class XMLValidator
    {
        private static int validationErrors = 0;
        private static string validationErrorMessages = "";

        // event handler which counts the errors by DTD validation
        public static void ValidationHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            validationErrorMessages += args.Message + Environment.NewLine;
            validationErrors++;
        }


        // validation routine for a given XML doc
        public  void Validate(string strXMLDoc)
        {
            validationErrors = 0;
            validationErrorMessages = "";

            // create XMLReader settings:
            XmlReaderSettings settings = new XmlReaderSettings();
            // take the given XML document for validation
                settings.ProhibitDtd = false;
                settings.ValidationType = ValidationType.DTD;
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationHandler);
            
            // create the XML document reader with the settings
            XmlReader XMLDoc = XmlReader.Create(strXMLDoc, settings);
            
            try
            {
                // process the whole document
                while (XMLDoc.Read());
            }
            finally
            {
                // clean up the reader, also when reading throws
                XMLDoc.Close();
                XMLDoc = null;
            }

            // check for failed validation
            if (validationErrors > 0)
                throw new Exception(validationErrorMessages);
        }


    }
}
