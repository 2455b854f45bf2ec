/*
 * Extension tests that flag a telegram as one of two learn kinds from its Choice, length and one
 * data bit.
 */
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Embedded
{
	internal static class TelegramExtensions
	{
		public static bool Is4BSLearnTelegram(this Telegram tel)
		{
			if (tel == null)
			{
				return false;
			}
			if (tel.Choice != 165 || tel.DataLength < 4)
			{
				return false;
			}
			// True only with bit 7 set and bit 3 clear.
			return (tel.Data[3] & 136) == 128;
		}

		public static bool Is1BSLearnTelegram(this Telegram tel)
		{
			if (tel == null)
			{
				return false;
			}
			if (tel.Choice != 213 || tel.DataLength != 1)
			{
				return false;
			}
			return (tel.Data[0] & 8) == 0;
		}
	}
}
