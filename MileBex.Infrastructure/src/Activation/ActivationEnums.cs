using System;

namespace Activation
{
    /// <summary>
    /// The state of the licence check. Option1 means not checked yet; every other bit tells a
    /// check that refused. No bit set means the licence passed.
    /// </summary>
    [Flags]
    public enum Permissions
    {
        None = 0,
        evaluation = None,
        Option1 = 1,
        Option64 = 64,
        Option8192 = 8192,
        Option16384 = 16384,
        Option32768 = 32768,
        Option65536 = 65536,
        Option131072 = 131072,
        Option1048576 = 1048576
    }

    /// <summary>
    /// The editions a licence can grant; the values equal AppVersion's, which is cast to this.
    /// </summary>
    [Flags]
    public enum Capabilities
    {
        Advanced = 0x01,
        Professional = 0x02,
        Intern = 0x04,
        Encryption = 0x08,
        Basic = 0x10,
        Sales = 0x20,
        Express = 0x40
    }

    /// <summary>
    /// Where the licence code is kept: a file, the registry or an embedded resource.
    /// </summary>
    public enum Level
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Which parts of the client assembly's name VerifyAssemblyName compares.
    /// </summary>
    [Flags]
    public enum Features
    {
        c5126e66ef31c1fc5d3cf3f98d3aa43f6 = 0x01,
        Write = 0x02,
        c6d451d158b9ba3de94350dfda000221d = 0x04,
        Delete = 0x08,
        c298600bcf730aa17ef0640ac6e3a59d1 = 0x10,
        Export = 0x20
    }

    /// <summary>
    /// The licence's option bits; the low bits carry the Capabilities it grants.
    /// </summary>
    [Flags]
    public enum Rights
    {
        Remove = 0x100,
        Rights4096 = 4096,
        Rights524288 = 524288,
        Rights1048576 = 1048576
    }

    /// <summary>
    /// The outcome of a trial request by e-mail.
    /// </summary>
    public enum Mode
    {
        Compact,
        Standard,
        Extended
    }

    /// <summary>
    /// Flags of an activation request; Disabled asks for nothing beyond the check.
    /// </summary>
    [Flags]
    public enum ToggleState
    {
        Disabled = 0
    }

    /// <summary>
    /// The client's load state; Idle until the licence code is read again.
    /// </summary>
    public enum ItemState
    {
        Idle
    }
}
