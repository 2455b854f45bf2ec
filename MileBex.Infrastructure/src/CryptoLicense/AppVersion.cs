/*
 * Each edition has its own bit, so values can be OR-ed into one mask.
 */
namespace MileBex.Infrastructure.CryptoLicense
{
    public enum AppVersion
    {
        Advanced = 0x01,
        Professional = 0x02,
        Intern = 0x04,
        Encryption = 0x08,
        Basic = 0x10,
        Sales = 0x20,
        Express = 0x40
    }
}
