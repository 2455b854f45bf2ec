/*
 * Builds, once per process, the list of module identifiers the current license allows, and answers
 * membership queries against it. The Instance property creates the single object on first access.
 * Its constructor asks CryptoLicensing which editions apply, then adds entries fetched from
 * StringPool by byte offset: some for every edition, some only for Express and one only for Sales.
 * IsEnabled then checks a name against that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MileBex.Infrastructure.CryptoLicense;
using Embedded;

namespace MileBex.Customization
{
    public class ModuleCustomization
    {
        /// <summary>
        /// Created lazily by Instance and never replaced once set.
        /// </summary>
        private static ModuleCustomization instance;

        /// <summary>
        /// Filled only in the constructor; entry order has no effect on lookups.
        /// </summary>
        private List<string> enabledModules = new List<string>();
   
        /// <summary>
        /// Private, so the only instance comes through Instance. Each GetString argument is the
        /// byte offset where a table entry starts, not an ordinal. The first call also runs
        /// StringPool's static constructor and so decodes the payload.
        /// </summary>
        private ModuleCustomization()
        {
            // The two flags are read independently, so a license reporting both editions receives
            // both sets of extra entries.
            bool isSalesVersion = CryptoLicensing.Instance.IsVersion(AppVersion.Sales);
            
            bool isExpressVersion = CryptoLicensing.Instance.IsVersion(AppVersion.Express);

            // Added for every edition.
            enabledModules.Add(StringPool.GetString(1));

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(26));
                enabledModules.Add(StringPool.GetString(77));
                enabledModules.Add(StringPool.GetString(128));
            }

            enabledModules.Add(StringPool.GetString(183));

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(222));
                enabledModules.Add(StringPool.GetString(293));
            }

            if (isSalesVersion)
            {
                // The only entry gated on the Sales edition.
                enabledModules.Add(StringPool.GetString(366));
            }

            enabledModules.Add(StringPool.GetString(429));
            enabledModules.Add(StringPool.GetString(456));
            enabledModules.Add(StringPool.GetString(501));
            enabledModules.Add(StringPool.GetString(546));

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(575));
                enabledModules.Add(StringPool.GetString(638));
            }

            enabledModules.Add(StringPool.GetString(701));

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(754));
                enabledModules.Add(StringPool.GetString(799));
                enabledModules.Add(StringPool.GetString(884));
            }

            // Back-to-back Express blocks act the same as one combined block.
            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(971));
                enabledModules.Add(StringPool.GetString(1022));
                enabledModules.Add(StringPool.GetString(1119));
            }

            enabledModules.Add(StringPool.GetString(1218));
            enabledModules.Add(StringPool.GetString(1237));
            enabledModules.Add(StringPool.GetString(1272));
            enabledModules.Add(StringPool.GetString(1289));
            enabledModules.Add(StringPool.GetString(1320));
            enabledModules.Add(StringPool.GetString(1345));
            enabledModules.Add(StringPool.GetString(1392));
            enabledModules.Add(StringPool.GetString(1425));

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(1488));
                enabledModules.Add(StringPool.GetString(1575));
                enabledModules.Add(StringPool.GetString(1660));
            }

            if (isExpressVersion)
            {
                enabledModules.Add(StringPool.GetString(1737));
            }

            enabledModules.Add(StringPool.GetString(1766));
            enabledModules.Add(StringPool.GetString(1797));
        }

        /// <summary>
        /// Uses exact, case-sensitive ordinal string equality. Entries from GetString are never
        /// null, so a null argument returns false.
        /// </summary>
        public bool IsEnabled(string configuration)
        {
            return enabledModules.Contains(configuration);
        }

        public static ModuleCustomization Instance
        {
            get 
            {
                // The first access constructs the object and later accesses return the same one.
                if (instance == null)
                {
                    instance = new ModuleCustomization();
                }

                return instance;
            }
        }
    }
}
