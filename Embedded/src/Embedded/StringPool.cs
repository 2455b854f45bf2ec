using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

#pragma warning disable CS0169
namespace
 Embedded
{

    /// <summary>
    /// Holds every string looked up by byte offset. The table is decoded once from the embedded
    /// resource whose name is the assembly name written twice.
    /// </summary>
    internal class StringPool
    {
        internal static readonly byte[] stringTable;

        static StringPool()
        {
            byte[] arr = stringTable;

            if (arr == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(executingAssembly.GetName().Name + executingAssembly.GetName().Name);

                stringTable = PayloadDecoder.DecodePayload(manifestResourceStream);
            }
        }
        /// <summary>
        /// The index is the offset of a length prefix. Top bit clear means one byte (0 to 127).
        /// Bits 10 mean two bytes with a 14-bit length. Bits 11 mean four bytes with a 29-bit
        /// length.
        /// </summary>
        internal static string GetString(int index)
        {
            int num = 0;

            if ((stringTable[index] & 128) != 0)
            {
                if ((stringTable[index] & 64) != 0)
                {
                    num = (stringTable[index] & -193) << 24;
                    num |= stringTable[index + 1] << 16;
                    num |= stringTable[index + 2] << 8;
                    num |= stringTable[index + 3];

                    index += 4;
                }
                else
                {
                    num = ((stringTable[index] & -129) << 8);
                    num |= stringTable[index + 1];

                    index += 2;
                }
            }
            else
            {
                num = stringTable[index];

                index++;
            }

            if (num < 1)
            {
                return string.Empty;
            }

            // The length counts bytes of UTF-16 text, so a prefix of 0x0A reads 10 bytes, which is
            // five characters.
            string str = System.Text.Encoding.Unicode.GetString(stringTable, index, num);
            // Interning makes repeated lookups of one offset return the same instance.
            return string.Intern(str);
        }
    }
    /// <summary>
    /// Loads the resource named exactly as the assembly and answers resource requests only for
    /// names that assembly contains.
    /// </summary>
    internal class EmbeddedAssemblyLoader
    {
        private static readonly Assembly resourceAssembly;
        static EmbeddedAssemblyLoader()
        {
            var arr = resourceAssembly;

            if (arr == null)
            {
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                string str = executingAssembly.GetName().Name;
                foreach (string resourceName in executingAssembly.GetManifestResourceNames())
                {
                    if (str == resourceName)
                    {
                        Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(str);

                        byte[] buffer = PayloadDecoder.DecodePayload(manifestResourceStream);

                        resourceAssembly = System.Reflection.Assembly.Load(buffer);
                        break;
                    }
                }
            }
        }

        internal static void RegisterResourceResolver()
        {
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
        }

        private static System.Reflection.Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if (resourceAssembly != null)
            {
                foreach (string s in resourceAssembly.GetManifestResourceNames())
                    if (s == args.Name)
                        return resourceAssembly;
                // Returning null lets other handlers or the default lookup try the request.
                return null;
            }
            else return resourceAssembly;
        }
    }
    internal class PayloadDecoder
    {
        /// <summary>
        /// The first byte holds flags. Bit 0 clear means decrypt and bit 1 clear means inflate.
        /// Decryption runs first because inflation expects the decrypted bytes.
        /// </summary>
        internal static byte[] DecodePayload(Stream stream)
        {
            byte num = (byte)stream.ReadByte();

            // This relies on Stream.Length, so the stream must be seekable.
            byte[] array = new byte[stream.Length - 1L];

            int num2 = stream.Read(array, 0, array.Length);

            if ((num & 1) == 0)
            {
                DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();

                // The layout is an 8-byte IV, then an 8-byte key, then the ciphertext starting at
                // offset 16.
                byte[] destinationArray = new byte[8];
                Buffer.BlockCopy(array, 0, destinationArray, 0, 8);
                dESCryptoServiceProvider.IV = destinationArray;

                byte[] destinationArray2 = new byte[8];
                Buffer.BlockCopy(array, 8, destinationArray2, 0, 8);

                bool flag = true;

                foreach (byte b in destinationArray2)
                    if (b != 0)
                    {
                        flag = false;

                        break;
                    }
                // If the stored key bytes are all zero, the key is this assembly's public key
                // token.
                if (flag)
                {
                    destinationArray2 = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
                }
                dESCryptoServiceProvider.Key = destinationArray2;

                array = dESCryptoServiceProvider.CreateDecryptor().TransformFinalBlock(array, 16, array.Length - 16);
            }

            if ((num & 2) == 0)
            {
                try
                {
                    // If inflating throws, the bytes from the earlier step are returned unchanged.
                    MemoryStream memoryStream = new MemoryStream(array);
                    DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress);

                    MemoryStream memoryStream2 = new MemoryStream((int)memoryStream.Length * 2);

                    int num3 = 1000;

                    byte[] buffer = new byte[num3];
                    int count;

                    while ((count = deflateStream.Read(buffer, 0, num3)) > 0)
                        memoryStream2.Write(buffer, 0, count);

                    array = memoryStream2.ToArray();
                }
                catch (Exception)
                {
                }
            }

            return array;
        }
    }
}
#pragma warning restore CS0169
