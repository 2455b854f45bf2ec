/*
 * Turns numeric codes read from a generic profile description into display texts, scale factors
 * and bit widths through static lookups. Every method follows one pattern: it converts its
 * argument to an int, switches on that int and returns a constant, so the methods hold no shared
 * state and can be called in any order. The methods form groups over shared code spaces. GetChName
 * and GetChUnit index the same channel types. GetFlagChName, GetFlagVal0 and GetFlagVal1 index the
 * same flags. GetEnumChName and GetEnumSig index the same enum channels. Each table has its own
 * fallback text or value for codes it does not know.
 */
namespace MileBex.Modules.GP.Services
{
    /// <summary>
    /// Maps channel codes from the profile description to display names, units, scale factors and
    /// flag texts. Each method converts its argument with Convert.ToInt32. An argument that cannot
    /// be cast counts as 0 and so falls to the default case. Other conversion errors, such as a bad
    /// string format or an overflow, are not caught.
    /// </summary>
    internal class ChannelTable
    {
        /// <summary>
        /// Codes 0x01 to 0x1E have names. Any other code gives "Not Available".
        /// </summary>
        public static string GetChName(object typ)
        {
            // Conversion is numeric, not textual: a byte 0x18 and an int 24 both become 24 and
            // select Temperature. A null argument yields 0 without throwing, so it reaches the
            // default case.
            int i;
            try
            {
                // A string argument is parsed as a decimal number, so "24" selects 0x18
                // Temperature while "18" selects 0x12 Mass Density. A hex string such as "0x18"
                // throws FormatException, which this catch does not handle. A double is rounded to
                // the nearest integer, with halves going to the even neighbour, so 24.5 also gives
                // 24.
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                // No table in this class has a case for 0, so forcing 0 here always leads to the
                // fallback result and never to a real entry.
                i = 0;
            }

            // The cases run consecutively from 0x01 to 0x1E. A channel type added here needs a
            // case with the same code in GetChUnit, or its unit falls to "Not Available".
            switch (i)
            {
                case 0x01:
                    return "Acceleration";

                case 0x02:
                    return "Angle";

                case 0x03:
                    return "Angular Velocity";

                case 0x04:
                    return "Area";

                case 0x05:
                    return "Concentration";

                case 0x06:
                    return "Current";

                case 0x07:
                    return "Distance";

                case 0x08:
                    return "Electric Field Strength";

                case 0x09:
                    return "Energy";

                case 0x0A:
                    // Code 0x0A is a plain count rather than a physical quantity, which is why its
                    // entry in GetChUnit is blank.
                    return "Number";

                case 0x0B:
                    return "Force";

                case 0x0C:
                    return "Frequency";

                case 0x0D:
                    return "Heat Flux Density";

                case 0x0E:
                    return "Impulse";

                case 0x0F:
                    return "Luminance Intensity";

                case 0x10:
                    return "Magnetic Field Strength";

                case 0x11:
                    return "Mass";

                case 0x12:
                    return "Mass Density";

                case 0x13:
                    return "Mass Flow";

                case 0x14:
                    return "Power";

                case 0x15:
                    return "Pressure";

                case 0x16:
                    return "Relative Humidity";

                case 0x17:
                    return "Resistance";

                case 0x18:
                    return "Temperature";

                case 0x19:
                    return "Time";

                case 0x1A:
                    return "Torque";

                case 0x1B:
                    return "Velocity";

                case 0x1C:
                    return "Voltage";

                case 0x1D:
                    return "Volume";

                case 0x1E:
                    return "Volumetric Flow";

                // GetChUnit uses the same "Not Available" text as its fallback, so an unknown code
                // gives that text for both the name and the unit.
                default:
                    return "Not Available";
            }
        }

        /// <summary>
        /// Uses the same codes as GetChName. Number (0x0A) has no unit, so it returns a single
        /// space, which keeps a header such as "Name [ ]" well formed.
        /// </summary>
        public static string GetChUnit(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // Several units contain non-ASCII characters such as ², °, ³ and Ω, so anything that
            // renders or stores them has to handle Unicode text.
            switch (i)
            {
                case 0x01:
                    return "m/s²";

                case 0x02:
                    return "°";

                case 0x03:
                    return "rad/s";

                case 0x04:
                    return "m²";

                case 0x05:
                    return "ppm";

                case 0x06:
                    return "A";

                case 0x07:
                    return "m";

                case 0x08:
                    return "V/m";

                case 0x09:
                    return "J";

                case 0x0A:
                    return " ";

                case 0x0B:
                    return "N";

                case 0x0C:
                    return "Hz";

                case 0x0D:
                    return "W/m²";

                case 0x0E:
                    return "Ns";

                case 0x0F:
                    return "lux";

                case 0x10:
                    return "A/m";

                case 0x11:
                    return "kg";

                case 0x12:
                    return "kg/m³";

                case 0x13:
                    return "kg/s";

                case 0x14:
                    return "W";

                case 0x15:
                    return "Pa";

                case 0x16:
                    return "%";

                case 0x17:
                    return "Ω";

                case 0x18:
                    return "°C";

                case 0x19:
                    return "s";

                case 0x1A:
                    return "Nm";

                case 0x1B:
                    return "m/s";

                case 0x1C:
                    return "V";

                case 0x1D:
                    return "m³";

                case 0x1E:
                    return "m³/s";

                default:
                    return "Not Available";
            }
        }

        /// <summary>
        /// Returns the factor for a scaling code. Codes 0x01 to 0x08 give 1 to 10^7 in powers of
        /// ten, and codes 0x09 to 0x0D give 0.1, 0.01, 0.001, 1e-6 and 1e-9. For example, code 0x03
        /// gives 100. An unknown code gives 0, which makes any scaled value 0.
        /// </summary>
        public static double GetScalingValue(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            switch (i)
            {
                // From 0x01 to 0x08 the factor is 10 raised to the code minus one. For example,
                // code 0x05 gives 10^4 = 10000.
                case 0x01:
                    return 1;

                case 0x02:
                    return 10;

                case 0x03:
                    return 100;

                case 0x04:
                    return 1000;

                case 0x05:
                    return 10000;

                case 0x06:
                    return 100000;

                case 0x07:
                    return 1000000;

                case 0x08:
                    return 10000000;

                // These factors are double literals, and 0.1, 0.01 and 0.001 have no exact binary
                // form, so products with them can carry tiny rounding errors. For example, 3 × 0.1
                // gives 0.30000000000000004.
                case 0x09:
                    return 0.1;

                case 0x0A:
                    return 0.01;

                case 0x0B:
                    return 0.001;

                // The factors skip from 0.001 to 0.000001, so there is no 1e-4 or 1e-5 step.
                case 0x0C:
                    return 0.000001;

                case 0x0D:
                    return 0.000000001;

                // The fallback is 0, not the neutral factor 1, unlike GetResolution, which falls
                // back to 1.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Codes 0x01 to 0x05 have names. Other codes give "TBD".
        /// </summary>
        public static string GetEnumChName(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // These codes are the enum channel types that GetEnumSig also switches on. Code 0x01
            // has a name here but no value texts there.
            switch (i)
            {
                case 0x01:
                    return "Multipurpose";

                case 0x02:
                    return "Building Mode";

                case 0x03:
                    return "Occupancy Mode";

                case 0x04:
                    return "HVAC Mode";

                case 0x05:
                    return "Changeover Mode";

                // The fallback "TBD" differs from the other tables' "Not Available" and "N/A", so
                // a caller that checks for an unknown code has to know which method it called.
                default:
                    return "TBD";
            }
        }

        /// <summary>
        /// Each flag name is paired with its value texts in GetFlagVal0 and GetFlagVal1, which use
        /// the same code.
        /// </summary>
        public static string GetFlagChName(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // Most names read as a pair of values with the 1 text first. For example, 0x04
            // Day/Night gives "Day" from GetFlagVal1 and "Night" from GetFlagVal0.
            switch (i)
            {
                case 0x01:
                    return "Automatic/Manual";

                case 0x02:
                    return "Button Pressed";

                case 0x03:
                    return "Button Changed";

                case 0x04:
                    return "Day/Night";

                case 0x05:
                    return "Down/-";

                case 0x06:
                    return "General Alarm";

                case 0x07:
                    return "Heat/Cool";

                case 0x08:
                    return "High/Low";

                case 0x09:
                    return "Occupancy";

                case 0x0A:
                    return "On/Off";

                case 0x0B:
                    return "Open/Close";

                case 0x0C:
                    return "Power/Alarm";

                case 0x0D:
                    return "Start/Stop";

                case 0x0E:
                    return "Up/+";

                default:
                    return "N/A";
            }
        }

        /// <summary>
        /// Text for a flag whose value is 0. Unknown codes give "N/A".
        /// </summary>
        public static string GetFlagVal0(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // Four codes (0x03, 0x05, 0x0C and 0x0E) share the text "No Change", so this text
            // alone does not identify the flag.
            switch (i)
            {
                case 0x01:
                    return "Manual";

                case 0x02:
                    return "Not Pressed";

                case 0x03:
                    return "No Change";

                case 0x04:
                    return "Night";

                case 0x05:
                    return "No Change";

                case 0x06:
                    return "No Alarm";

                case 0x07:
                    return "Cool";

                case 0x08:
                    return "Low";

                case 0x09:
                    return "Unoccupied";

                case 0x0A:
                    return "Off";

                case 0x0B:
                    return "Closed";

                case 0x0C:
                    return "No Change";

                case 0x0D:
                    return "Stop";

                case 0x0E:
                    return "No Change";

                default:
                    return "N/A";
            }
        }

        /// <summary>
        /// Text for a flag whose value is 1. Unknown codes give "N/A".
        /// </summary>
        public static string GetFlagVal1(object typ)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(typ);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            switch (i)
            {
                case 0x01:
                    return "Automatic";

                case 0x02:
                    return "Pressed";

                case 0x03:
                    return "Changed";

                case 0x04:
                    return "Day";

                case 0x05:
                    return "Down";

                case 0x06:
                    return "Alarm";

                case 0x07:
                    return "Heat";

                case 0x08:
                    return "High";

                case 0x09:
                    return "Occupied";

                case 0x0A:
                    return "On";

                case 0x0B:
                    return "Open";

                // Codes 0x06 and 0x0C both give "Alarm". As with the 0 texts, the flag name is
                // needed to tell them apart.
                case 0x0C:
                    return "Alarm";

                case 0x0D:
                    return "Start";

                case 0x0E:
                    return "Up";

                default:
                    return "N/A";
            }
        }

        /// <summary>
        /// Maps a size code to a bit count. For example, 0x06 gives 8 and 0x0C gives 32. Any other
        /// code gives 1.
        /// </summary>
        public static byte GetResolution(object size)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(size);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // The widths are not evenly spaced: they run from 2 to 6, then 8, 10, 12, 16, 20, 24
            // and 32, so a width cannot be computed from its code by arithmetic.
            switch (i)
            {
                case 0x01:
                    return 2;

                case 0x02:
                    return 3;

                case 0x03:
                    return 4;

                case 0x04:
                    return 5;

                case 0x05:
                    return 6;

                case 0x06:
                    return 8;

                case 0x07:
                    return 10;

                case 0x08:
                    return 12;

                case 0x09:
                    return 16;

                case 0x0A:
                    return 20;

                case 0x0B:
                    return 24;

                case 0x0C:
                    return 32;

                // The fallback of 1 bit also covers code 0 from a null or non-convertible
                // argument, so a bad size code yields a one-bit field rather than an error.
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Gives the text for value index of enum channel rawSig. The enum channels are 0x02
        /// Building Mode, 0x03 Occupancy Mode, 0x04 HVAC Mode and 0x05 Changeover Mode. A value out
        /// of range gives an error string. Any other channel, including 0x01 Multipurpose, gives
        /// "Undefined".
        /// </summary>
        public static string GetEnumSig(object rawSig, int index)
        {
            int i;
            try
            {
                i = System.Convert.ToInt32(rawSig);
            }
            catch (System.InvalidCastException)
            {
                i = 0;
            }

            // Only rawSig goes through conversion. The index is already an int and is compared as
            // is, so a negative index reaches the error text of its channel.
            switch (i)
            {
                // Each channel's if statements return for its valid indexes. Any other index
                // leaves the block and reaches the error return after it. Building Mode accepts
                // indexes 0 to 2.
                case 0x02:
                    {
                        //Building Mode
                        if (index == 0)
                        {
                            return "Building in Use";
                        }
                        if (index == 1)
                        {
                            return "Building not Used";
                        }
                        if (index == 2)
                        {
                            return "Building Protection";
                        }
                    }
                    // Only this case returns "error!" with an exclamation mark. Code that compares
                    // against these strings has to allow for that.
                    return "error!";
                // Occupancy Mode also accepts indexes 0 to 2. Its index 1, "Standby", is the same
                // text as HVAC Mode index 2, so a text cannot be mapped back to an index without
                // knowing the channel.
                case 0x03:
                    {
                        //Occupancy Mode
                        if (index == 0)
                        {
                            return "Occupied";
                        }
                        if (index == 1)
                        {
                            return "Standby";
                        }
                        if (index == 2)
                        {
                            return "Not Occupied";
                        }
                    }
                    return "error";
                // HVAC Mode has the widest range, indexes 0 to 4. For example, index 4 gives
                // "Building Protection", the same text as Building Mode index 2.
                case 0x04:
                    {
                        //HVAC Mode
                        if (index == 0)
                        {
                            return "Auto";
                        }
                        if (index == 1)
                        {
                            return "Comfort";
                        }
                        if (index == 2)
                        {
                            return "Standby";
                        }
                        if (index == 3)
                        {
                            return "Economy";
                        }
                        if (index == 4)
                        {
                            return "Building Protection";
                        }
                    }
                    return "error";
                // Changeover Mode uses a switch instead of if statements, with the same effect:
                // indexes 0 to 2 return, and any other index ends the inner switch and reaches the
                // error return. Its index 0, "Auto", matches HVAC Mode index 0.
                case 0x05:
                    {
                        //Changeover Mode
                        switch (index)
                        {
                            case 0:
                                return "Auto";
                            case 1:
                                return "Cooling Only";
                            case 2:
                                return "Heating Only";
                        }
                    }
                    return "error";
            }
            // This return is reached for every channel that no case covers, including code 0 from
            // a null argument or a failed cast. An unknown channel therefore gives "Undefined",
            // not an error text.
            return "Undefined";
        }
    }
}
