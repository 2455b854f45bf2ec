using Embedded;

namespace Activation
{
    /// <summary>
    /// The hidden strings of this assembly: the string pool (Embedded.StringPool) under the names
    /// the activation code uses.
    /// </summary>
    internal static class ResourceStrings
    {
        internal static string Get(int index)
        {
            return StringPool.GetString(index);
        }

        internal static string c3e15774208aae082fb2c10d90df5f145(int index)
        {
            return StringPool.GetString(index);
        }
    }
}
