using System.Xml.Linq;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// Reads attributes and child elements of description files; a missing one reads as empty
    /// text.
    /// </summary>
    public static class XMLHelper
    {
        public static string GetAttributeValue(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        public static string GetElementValue(XElement element, string name)
        {
            XElement child = element.Element(name);
            return child == null ? string.Empty : child.Value;
        }
    }
}
