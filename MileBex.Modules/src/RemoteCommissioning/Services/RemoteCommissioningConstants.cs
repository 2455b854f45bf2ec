/*
 * Declares two enums: device status codes with readable texts in Description attributes, and the
 * learn-mode commands.
 */
using System.ComponentModel;

namespace MileBex.Modules.RemoteCommissioning.Services
{
    public enum RecomStatus
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset status reads as not initialized.
        /// </summary>
        [Description("Device not Initialized")]
        NOT_AVAILABLE = 0,

        [Description("Okay")]
        OK = 1,

        [Description("Device is Busy")]
        BUSY = 2,

        [Description("Timeout")]
        TIMEOUT = 3,
    }

    public enum RecomLearnMode
    {
        LEARN_IN_MODE = 0,   // Learn In Mode

        LEARN_OUT_MODE = 1,  // Learn Out Mode

        EXIT_LEARN_MODE = 2, // Exit Any Learn Mode
    }
}
