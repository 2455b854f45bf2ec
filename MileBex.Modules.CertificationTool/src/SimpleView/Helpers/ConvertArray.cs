/*
 * Static helpers that turn an array of telegram byte entries from the test case data into parallel
 * arrays, one element per entry at the same index: raw bytes from the hex Value, or two-character
 * strings from Value, ignoremask, minValue or maxValue. Every method returns null, not an empty
 * array, when the input has no entries, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileBex.Modules.CertificationTool.SimpleView.Helpers
{
    public class ConvertArray
    {

        /// <summary>
        /// Parses each Value as base 16 with Convert.ToByte, so "1F" and "0x1F" both give 31; text
        /// that is not hex or lies outside 00 to FF throws.
        /// </summary>
        public static byte[] ToByteArray(ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] array)
        {
            if(array.Count() > 0)
            {
                byte[] b = new byte[array.Count()];
                for (int i = 0; i < array.Count(); i++)
                {
                    b[i] = Convert.ToByte(array[i].Value, 16);
                }
                return b;
            }
            else
            {
                return null;
            }
        }

        public static string[] ToStringArray(ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] array)
        {
            if (array.Count() > 0)
            {
                string[] s = new string[array.Count()];
                for (int i = 0; i < array.Count(); i++)
                {
                    // Remove(0, 2) drops the first two characters, so "0x1F" becomes "1F"; a
                    // missing Value shows as "xx" so its position stays visible.
                    if(array[i].Value != null)
                        s[i] = array[i].Value.Remove(0, 2);
                    else
                        s[i] = "xx";
                }
                return s;
            }
            else 
            {
                return null;
            }
        }

        public static string[] ToStringArrayIgnoreMask(ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] array)
        {
            if (array.Count() > 0)
            {
                string[] s = new string[array.Count()];
                for (int i = 0; i < array.Count(); i++)
                {
                    // A missing mask becomes "00"; a present mask loses its first two characters,
                    // as in ToStringArray.
                    if (array[i].ignoremask == null)
                    {
                        s[i] = "00";
                    }
                    else
                    {

                        s[i] = array[i].ignoremask.Remove(0, 2);
                    }
                }
                return s;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as ToStringArrayIgnoreMask, applied to minValue, with "00" for a missing
        /// bound.
        /// </summary>
        public static string[] ToStringArrayMinValue(ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] array)
        {
            if (array.Count() > 0)
            {
                string[] s = new string[array.Count()];
                for (int i = 0; i < array.Count(); i++)
                {
                    if (array[i].minValue == null)
                    {
                        s[i] = "00";
                    }
                    else
                    {

                        s[i] = array[i].minValue.Remove(0, 2);
                    }
                }
                return s;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Same again for maxValue; a missing upper bound also becomes "00", not "FF".
        /// </summary>
        public static string[] ToStringArrayMaxValue(ProfileCertificationEEPTestCaseTestStepDataSetTelegramByte[] array)
        {
            if (array.Count() > 0)
            {
                string[] s = new string[array.Count()];
                for (int i = 0; i < array.Count(); i++)
                {
                    if (array[i].maxValue == null)
                    {
                        s[i] = "00";
                    }
                    else
                    {

                        s[i] = array[i].maxValue.Remove(0, 2);
                    }
                }
                return s;
            }
            else
            {
                return null;
            }
        }
    }
}
