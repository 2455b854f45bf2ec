using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Activation
{
    /// <summary>
    /// Small byte, text and address helpers of the activation client.
    /// </summary>
    internal static class AssemblyHelpers
    {
        internal static bool IsNullOrEmpty(string value)
        {
            return value == null || value.Length == 0;
        }

        internal static bool IsNullOrEmpty(byte[] value)
        {
            return value == null || value.Length == 0;
        }

        internal static bool c4f1d36b665645bab8431a7e3aff422e3(string value)
        {
            return IsNullOrEmpty(value);
        }

        internal static bool c4f1d36b665645bab8431a7e3aff422e3(byte[] value)
        {
            return IsNullOrEmpty(value);
        }

        /// <summary>
        /// Compares count bytes of a from aOffset with those of b from bOffset.
        /// </summary>
        internal static bool c4bcde71b4c8b9713b8df78cfca71d5eb(byte[] a, int aOffset, byte[] b, int bOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[aOffset + i] != b[bOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        internal static byte[] CloneBytes(byte[] value)
        {
            return value == null ? null : (byte[])value.Clone();
        }

        /// <summary>
        /// Releases a timer or other resource the client holds.
        /// </summary>
        internal static void c75ae634028c7fb865e0bf2c2a6a1660a(this IDisposable resource)
        {
            resource.Dispose();
        }

        /// <summary>
        /// Flushes the stream; a level above 0 also flushes a file stream through to the disk.
        /// </summary>
        internal static void c4d41b22e44f67634c76139a82ee02715(this Stream stream, int level)
        {
            FileStream file = stream as FileStream;
            if (file != null && level > 0)
            {
                file.Flush(true);
            }
            else
            {
                stream.Flush();
            }
        }

        /// <summary>
        /// Turns a wildcard pattern ('*' any text, '?' one character) into a regular expression.
        /// </summary>
        internal static string cb390aa9318f57fa4b18027e9ebfd6aaa(string pattern)
        {
            return Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
        }

        /// <summary>
        /// Appends the server method to the service url.
        /// </summary>
        internal static string cd407e66ca4d2f87396ca1666d45fcf5f(string serviceUrl, string method)
        {
            return serviceUrl.TrimEnd('/') + "/" + method;
        }

        /// <summary>
        /// Builds the form body name1=value1&amp;name2=value2 with the values escaped.
        /// </summary>
        internal static string c1d8c769944d24f89113915814b38dcc8(string[] names, string[] values)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < names.Length; i++)
            {
                if (i > 0)
                {
                    body.Append('&');
                }
                body.Append(names[i]).Append('=').Append(Uri.EscapeDataString(values[i] ?? String.Empty));
            }
            return body.ToString();
        }

        /// <summary>
        /// Drops the white space and line breaks a licence code picks up in a file or a mail.
        /// </summary>
        internal static string NormalizeText(string text)
        {
            return Regex.Replace(text, @"\s", String.Empty);
        }

        /// <summary>
        /// A registry key name derived from the encoded data: the hex text of its SHA-1 hash.
        /// </summary>
        internal static string ComputeKeyName(string encodedData)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(encodedData));
            return Convert.ToHexString(hash);
        }
    }

    /// <summary>
    /// Checks the strong-name signature of an assembly file.
    /// </summary>
    internal static class AssemblyFileVerifier
    {
        /// <summary>
        /// .NET has no strong-name verification, so every file is refused: failed is set and the
        /// answer is false.
        /// </summary>
        internal static bool ceb888a3dd42affcd9a55929cd45e655f(string path, bool force, ref bool failed)
        {
            failed = true;
            return false;
        }
    }
}
