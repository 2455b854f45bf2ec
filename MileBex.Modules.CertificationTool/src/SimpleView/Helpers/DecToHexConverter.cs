using System;

namespace MileBex.Modules.CertificationTool.SimpleView.Helpers
{
    public class DecToHexConverter
    {

        /// <summary>
        /// Turns space-separated decimals into two-digit uppercase hex, for example "10 255" into "
        /// 0A FF". The result has a leading space. Any non-numeric token, including one from a
        /// double space, throws.
        /// </summary>
        public static string ConvertDecToHex(string v)
        {
            string sExt = "";
            string[] temp = v.Split(' ');

            //converting int to hex
            foreach (string ddd in temp)
            {
                int i = Convert.ToInt32(ddd);
                sExt = sExt + " " + string.Format("{0:X2}", i);
            }

            return sExt;
    }
    }
}
