using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// Reads the manufacturer names from manufacturers.xml in the program's folder.
    /// </summary>
    public class RenleZoService : IRenleZoService
    {
        private readonly Dictionary<int, string> manufacturers = new Dictionary<int, string>();

        public RenleZoService()
        {
            // A missing or malformed file makes the constructor throw.
            XDocument document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "manufacturers.xml"));
            foreach (XElement manufacturer in document.Root.Elements("Manufacturer"))
            {
                // IDs are read as hex, e.g. "00B" gives 11. For a duplicate ID, the last Name
                // wins.
                manufacturers[Convert.ToInt32((string)manufacturer.Attribute("ID"), 16)] = (string)manufacturer.Attribute("Name");
            }
        }

        public string GetManufacturer(int id)
        {
            string name;
            // IDs not in the file get this fixed text.
            return manufacturers.TryGetValue(id, out name) ? name : "Unknown manufacturer";
        }
    }
}
