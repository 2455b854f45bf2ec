/*
 * Unpacks byte payloads stored as manifest resources of the running assembly and serves them in
 * two forms. PayloadDecoder reads a one-byte flag header, then DES-decrypts and/or
 * Deflate-inflates the remaining bytes, depending on which flag bits are clear. StringPool decodes
 * the resource named by the assembly name written twice into a table of length-prefixed UTF-16
 * strings, read by byte offset. EmbeddedAssemblyLoader decodes the resource named by the assembly
 * name alone, loads it as an assembly and returns it from the runtime's ResourceResolve event.
 * Each static constructor decodes its payload once, on first use of its class.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

#pragma warning disable CS0169
namespace Embedded
{

    internal class StringPool
    {
        /// <summary>
        /// Decoded bytes addressed by offset, where each entry is a length prefix followed by that
        /// many bytes of UTF-16 text.
        /// </summary>
        internal static readonly byte[] stringTable;

        static StringPool()
        {
            if (stringTable == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                // The resource name is the assembly's simple name concatenated with itself, so an
                // assembly named "App" reads resource "AppApp".
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(executingAssembly.GetName().Name + executingAssembly.GetName().Name);

                stringTable = PayloadDecoder.DecodePayload(manifestResourceStream);
            }
        }
        /// <summary>
        /// Reads the entry starting at byte offset index. The prefix is one byte (0-127) when its
        /// top bit is clear, two bytes when the top bit is set and the next is clear, and four
        /// bytes when both are set, with the flag bits masked out. For example, prefix bytes 0x81
        /// 0x04 give (0x01 &lt;&lt; 8) | 0x04 = 260 bytes, which is 130 characters.
        /// </summary>
        internal static string GetString(int index)
        {
            int length = 0;

            if ((stringTable[index] & 128) != 0)
            {
                if ((stringTable[index] & 64) != 0)
                {
                    // Masking with -193 clears bits 7 and 6 of the first byte, which leaves a
                    // 30-bit big-endian length.
                    length = (stringTable[index] & -193) << 24;
                    length |= stringTable[index + 1] << 16;
                    length |= stringTable[index + 2] << 8;
                    length |= stringTable[index + 3];

                    index += 4;
                }
                else
                {
                    length = ((stringTable[index] & -129) << 8);
                    length |= stringTable[index + 1];

                    index += 2;
                }
            }
            else
            {
                length = stringTable[index];

                index++;
            }

            // A zero length returns an empty string without touching the text bytes.
            if (length < 1)
            {
                return string.Empty;
            }

            // length counts bytes, not characters. Interning makes repeated reads of the same
            // entry return one shared string instance.
            string text = System.Text.Encoding.Unicode.GetString(stringTable, index, length);
            return string.Intern(text);
        }
    }
    internal class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Holds the assembly decoded from the resource whose name equals this assembly's simple
        /// name. It stays null if no such resource exists.
        /// </summary>
        private static readonly Assembly resourceAssembly;
        static EmbeddedAssemblyLoader()
        {
            if (resourceAssembly == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                string assemblyName = executingAssembly.GetName().Name;
                foreach (string resourceName in executingAssembly.GetManifestResourceNames())
                {
                    if (assemblyName == resourceName)
                    {
                        Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(assemblyName);

                        byte[] buffer = PayloadDecoder.DecodePayload(manifestResourceStream);

                        resourceAssembly = System.Reflection.Assembly.Load(buffer);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// OnResourceResolve is only consulted after this call, and each call adds another
        /// subscription.
        /// </summary>
        internal static void RegisterResourceResolver()
        {
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
        }

        /// <summary>
        /// Returns the embedded assembly only when it holds a manifest resource with exactly the
        /// requested name. Otherwise it returns null, so the request falls through to other
        /// handlers or fails.
        /// </summary>
        private static System.Reflection.Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if (resourceAssembly != null)
            {
                foreach (string s in resourceAssembly.GetManifestResourceNames())
                    if (s == args.Name)
                        return resourceAssembly;
                return null;
            }
            else return resourceAssembly;
        }
    }
    internal class PayloadDecoder
    {
        /// <summary>
        /// Expects the stream at its start with its full length readable: byte 0 holds the flags
        /// and the rest is payload. Bit 0 clear means encrypted and bit 1 clear means compressed.
        /// Decryption runs before inflation, so the stored data was compressed first and encrypted
        /// afterwards.
        /// </summary>
        internal static byte[] DecodePayload(Stream stream)
        {
            byte flags = (byte)stream.ReadByte();

            byte[] data = new byte[stream.Length - 1L];

            int bytesRead = stream.Read(data, 0, data.Length);

            if ((flags & 1) == 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                byte[] iv = new byte[8];
                // Encrypted layout: bytes 0-7 are the IV, bytes 8-15 the key, and byte 16 onward
                // the ciphertext.
                Buffer.BlockCopy(data, 0, iv, 0, 8);
                des.IV = iv;

                byte[] key = new byte[8];
                Buffer.BlockCopy(data, 8, key, 0, 8);

                bool keyIsBlank = true;

                foreach (byte b in key)
                    if (b != 0)
                    {
                        keyIsBlank = false;

                        break;
                    }
                // When the stored key bytes are all zero, the executing assembly's public key
                // token, an eight-byte value matching the DES key size, is used as the key.
                if (keyIsBlank)
                {
                    key = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                }
                des.Key = key;

                data = des.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
            }

            if ((flags & 2) == 0)
            {
                // If inflation throws, data keeps its pre-inflation bytes and is returned
                // unchanged.
                try
                {
                    MemoryStream memoryStream = new MemoryStream(data);
                    DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);

                    // The output starts at twice the compressed size and grows as needed while
                    // 1000-byte chunks are copied until Read returns 0.
                    MemoryStream inflated = new MemoryStream((int)memoryStream.Length * 2);

                    int bufferSize = 1000;

                    byte[] buffer = new byte[bufferSize];
                    int count;

                    while ((count = deflateStream.Read(buffer, 0, bufferSize)) > 0)
                        inflated.Write(buffer, 0, count);

                    data = inflated.ToArray();
                }
                catch (Exception)
                {
                }
            }

            return data;
        }
    }
}
#pragma warning restore CS0169
