using Embedded;

namespace MileBex.Embedded
{
	/// <summary>
	/// The hidden strings of this assembly: the string pool (Embedded.StringPool) under the name the
	/// EEP code uses.
	/// </summary>
	internal static class EmbeddedStrings
	{
		public static string ReadEmbeddedString(int index)
		{
			return StringPool.GetString(index);
		}
	}
}
