/*
 * Wraps an activation client in one lazily created shared instance, whose constructor loads the
 * stored license state. Callers use IsValid for the permission state, and IsVersion or GetVersion
 * to test the client against AppVersion values. GetInfo gives expiration text, and ShowLicenseInfo
 * runs the client's dialogs.
 */
using System;
using System.Text;
using System.Windows;
using Activation;

namespace MileBex.Infrastructure.CryptoLicense
{
    public class CryptoLicensing
    {
        private static CryptoLicensing instance = null;

        public ActivationClient License;

        /// <summary>
        /// Builds the client from Level.Low, a file path under the application's base directory and
        /// the string p. TryLoad then reads the state that all other members query.
        /// </summary>
        public CryptoLicensing()
        {
            string p = "a733fa215f29fd4932e0776f1a76f174b";
            License = new ActivationClient(
                Level.Low,
                AppDomain.CurrentDomain.BaseDirectory + "fe4c2d707530b930dd7ea32874e8fa696",
                p);

            License.TryLoad();
        }

        public static CryptoLicensing Instance
        {
            get
            {
                if (instance == null)
                    instance = new CryptoLicensing();
                return instance;
            }
        }

        public bool IsValid(bool showMessage)
        {
            // Only the evaluation state returns true. Any other state returns false, optionally
            // after a message box whose text depends on HasExpiration.
            if (License.State != Permissions.evaluation)
            {
                if (showMessage)
                {
                    if (License.HasExpiration)
                    {
                        MessageBoxResult result = MessageBox.Show("ae4ff06661b214fd48bb39a4e1bfee668", "d3f97713a383aaffed0f78db15e4c6088");
                    }
                    else
                        MessageBox.Show("c5cb149405bd24a8563c77d3209624bbf", "d3f97713a383aaffed0f78db15e4c6088");
                }
                return false;
            }
            return true;
        }

        public bool ShowLicenseInfo()
        {
            // The order dialog runs only when ShowInfo returns true, and only a false result from
            // that dialog makes this method return false.
            if (License.ShowInfo())
            {
                bool result = License.ShowOrder("d3f97713a383aaffed0f78db15e4c6088", "cf1756e39a4d24904d8cd8f1d44dbd617");
                if (!result)
                    return false;
            }
            return true;
        }

        public string GetVersion()
        {
            // The first match in this fixed order wins, so when several levels match, Basic
            // decides first. No match gives an empty string.
            if (IsVersion(AppVersion.Basic))
                return "aec50d654c8e032db46e015bff8f2a563";
            else if (IsVersion(AppVersion.Advanced))
                return "afa65fdfe8aca1c38434eb160ca5b57ed";
            else if (IsVersion(AppVersion.Professional))
                return "acb3cef86e54f62ecbe0d392eac05fb17";
            else if (IsVersion(AppVersion.Intern))
                return "a8b554206f9a7dc3b4c198378262b94ac";

            return "";
        }

        public bool IsVersion(AppVersion version)
        {
            // The cast requires AppVersion and Capabilities to share underlying values.
            return License.Vergleich((Capabilities)version, false);
        }

        public string GetInfo()
        {
            StringBuilder sb = new StringBuilder();
            if (License.HasExpiration)
            {
                sb.AppendFormat("a0df04ec7052df76957969fcc1a02804a", License.ExpirationDate.ToShortDateString());
            }

            return sb.ToString();
        }

    }
}
