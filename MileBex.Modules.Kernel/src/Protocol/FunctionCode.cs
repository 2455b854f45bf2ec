namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// The function codes of the remote commissioning messages, each with the value of the same
    /// message in RecomFunctionCode.
    /// </summary>
    public enum FunctionCode : uint
    {
        SETTINGSEND = 0x240,
        REQUESTTELID = 0x210,
        TELEGRAM = 0x810,
        REQUESTTABLE = 0x211,
        TABLE = 0x811,
        SETTABLE = 0x212,
        CONFIGPARMSET = 0x213,
        CONFIGPARMRESP = 0x813,
        CONFIGPARMSETRESP = 0x214,
        LEARNMODESET = 0x220,
        CONFIGPARMREQ = 0x221,
        INDICATOR = 0x230,
        DEVICECONFIGSET = 0x231,
        DEVICECONFIG = 0x830,
        LINKCONFIGREQ = 0x232,
        LINKCONFIGSET = 0x233,
        LINKCONFIG = 0x832,
        UNEXPECTED = 0x224,
        RADIOLINKTEST = 0x225,
        APPLYCHANGES = 0x226,
        FWUPDATESET = 0x227,
        PRODUCTID = 0x827,
        FWVERSREQ = 0x250,
        FWUPDATE = 0x251,
        FWVER = 0x252,
        FWUPDATERESP = 0x850
    }
}
