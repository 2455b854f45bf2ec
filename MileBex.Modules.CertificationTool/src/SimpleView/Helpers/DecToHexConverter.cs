/*
 * Turns space-separated decimal numbers into space-separated two-digit uppercase hex.
 */
using System;

namespace MileBex.Modules.CertificationTool.SimpleView.Helpers
{
    public class DecToHexConverter
    {

        public static string ConvertDecToHex(string decimals)
        {
            string hex = "";
            string[] numbers = decimals.Split(' ');

            //converting int to hex
            foreach (string number in numbers)
            {
                int value = Convert.ToInt32(number);
                // Each part gets a leading space, so "10 255" yields " 0A FF"; an empty part makes
                // Convert.ToInt32 throw.
                hex = hex + " " + string.Format("{0:X2}", value);
            }

            return hex;
    }
    }
}
