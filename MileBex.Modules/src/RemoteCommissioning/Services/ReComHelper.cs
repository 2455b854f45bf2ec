/*
 * Encodes and checks the byte payloads of remote-management messages. The channel-parameter
 * methods size, write and read a parameter record laid out as a 2-byte big-endian index, a 1-byte
 * value length and a 1 to 4 byte big-endian value. SetConfigParameter writes such a record through
 * GPParmLength and AddGPValue, and GetConfigParameter reads one back into a channel. SetAllTable
 * and SetTable build SETTABLE messages from a table list, and IsValidSize checks a received
 * message's data length against its function code. Every method is static and the class holds no
 * fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Protocol.GPChannel;
using MileBex.Modules.RemoteCommissioning.Models;

namespace MileBex.Modules.RemoteCommissioning.Services
{
    public class ReComHelper
    {


        #region Channel parameter methods



        ///<summary>
        /// Gets the channel parameter length of a given channel
        ///</summary>
        ///<param name="channel">channel setting parameter</param>
        static public uint ParameterLength(GPChannel channel)
        {
            // The 3 counts the record header that SetConfigParameter writes: two index bytes and
            // one length byte.
            uint length = 3;                                                        // lenghth of a gp channel parameter
            length += GPParmLength(channel);                                        // Length of SetParameter channel
            // A channel that GPParmLength sizes as 0 makes the whole record count as absent rather
            // than as a bare 3-byte header; a 2-byte value gives 5.
            if (length == 3) return 0;                                                              // empty package if nothing was inserted
            return length;
        }

        /// <summary>
        /// Gets the value Lenght
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        static public uint GPParmLength(GPChannel channel)
        {
            uint length = 0;

            // The type tests run in the order data, enum, flag, private and the first match
            // decides; any other channel type falls through to 0, which SetConfigParameter treats
            // as nothing to write and AddGPValue rejects.
            DataChannel testDataChannel = channel as DataChannel;
            EnumChannel testEnumChannel = channel as EnumChannel;
            FlagChannel testFlagChannel = channel as FlagChannel;
            PrivateChannel testPrivateChannel = channel as PrivateChannel;

            if (testDataChannel != null)
            {
                // Divides the value GPConverter.FromGPResolution returns for the resolution by 8
                // and applies Math.Ceiling to get the value's byte count; enum and private
                // channels below use the same rule.
                length += (uint)Math.Ceiling(GPConverter.FromGPResolution(testDataChannel.Resolution) / 8);
                return length;

            }
            if (testEnumChannel != null)
            {
                length += (uint)Math.Ceiling(GPConverter.FromGPResolution(testEnumChannel.Resolution) / 8);
                return length;
            }

            if (testFlagChannel != null)
            {
                // Flag channels always take one byte, whatever their resolution.
                length += 1;
                return length;
            }

            if (testPrivateChannel != null)
            {
                length += (uint)Math.Ceiling(GPConverter.FromGPResolution(testPrivateChannel.Resolution) / 8);
                return length;
            }

            return 0;
        }

        ///<summary>
        /// Adds the gp channel parameter to a byte array
        ///</summary>
        ///<param name="channel">channel setting parameter</param>
        /// <param name="offset">offset</param>
        ///<param name="data">reference to data byte array</param>
        static public uint AddGPValue(GPChannel channel, uint offset, byte[] data)
        {
            // Writes the low length bytes of RawValue most significant first and returns the
            // offset just past them; RawValue 0x1234 on a 2-byte channel writes 0x12 then 0x34 and
            // returns offset + 2. The caller must size data to hold these bytes.
            uint length = GPParmLength(channel);

            switch (length)
            {
                case 4:
                    data[offset] = (byte)(channel.RawValue >> 24 & 0xFF);
                    data[offset + 1] = (byte)(channel.RawValue >> 16 & 0xFF);
                    data[offset + 2] = (byte)(channel.RawValue >> 8 & 0xFF);
                    data[offset + 3] = (byte)(channel.RawValue & 0xFF);
                    offset += 4;
                    break;
                case 3:
                    data[offset] = (byte)(channel.RawValue >> 16 & 0xFF);
                    data[offset + 1] = (byte)(channel.RawValue >> 8 & 0xFF);
                    data[offset + 2] = (byte)(channel.RawValue & 0xFF);
                    offset += 3;
                    break;
                case 2:
                    data[offset] = (byte)(channel.RawValue >> 8 & 0xFF);
                    data[offset + 1] = (byte)(channel.RawValue & 0xFF);
                    offset += 2;
                    break;
                case 1:
                    data[offset] = (byte)(channel.RawValue & 0xFF);
                    offset += 1;
                    break;
                // A length of 0 or above 4, which includes unsupported channel types, throws
                // OverflowException before any byte is written.
                default:
                    throw new OverflowException("Only 1,2,3,4 bytes are supported");
            }
            return offset;

        }

        /// <summary>
        /// gets the  gp channel parameter of a byte array
        /// </summary>
        /// <param name="parm">output channel parm</param>
        /// <param name="offset">offset</param>
        /// <param name="data">reference to data byte array</param>
        static public void GetConfigParameter(ConfigParameterItem parm, uint offset, byte[] data)
        {
            // offset points at the start of a record, so the length byte sits after the two index
            // bytes and the value starts at offset + 3; the index bytes are not read.
            uint length = data[(offset) + 2];
            offset += 3;
            uint buf;
            switch (length)
            {
                case 4:
                    // Reassembles the value big-endian, mirroring AddGPValue; bytes 0x01 0x02 with
                    // length 2 give 0x0102.
                    buf = ((uint)data[offset] << 24) + ((uint)data[offset + 1] << 16) + ((uint)data[offset + 2] << 8) + (uint)data[offset + 3];
                    break;
                case 3:
                    buf = ((uint)data[offset] << 16) + ((uint)data[offset + 1] << 8) + (uint)data[offset + 2];
                    break;
                case 2:
                    buf = ((uint)data[offset] << 8) + (uint)data[offset + 1];
                    break;
                case 1:
                    buf = data[offset];
                    break;
                default:

                    // A length byte of 0 or above 4 throws here, before the channel is touched.
                    throw new OverflowException("Only 1,2,3,4 bytes are supported");

            }
            // An ArgumentException from the channel conversion is caught and dropped, so the
            // method returns normally; it also returns no offset, so the caller must step past 3 +
            // length bytes itself.
            try
            {

                parm.Channel.ConvertFromRawValue(buf);

            }
            catch (ArgumentException)
            {
            }


        }
        #endregion



        #region Public methods

        /// <summary>
        /// Sets the ConfigParameter into the Data array of a GPPackage 
        /// </summary>
        /// <param name="parm">config Parameter</param>
        /// <param name="data">GP Package</param>
        /// <param name="offset">current offset of the package</param>
        /// <returns>offset</returns>
        public static uint SetConfigParameter(ConfigParameterItem parm, uint offset, byte[] data)
        {
            // A channel with zero length writes nothing and the offset comes back unchanged,
            // matching ParameterLength returning 0 for it.
            uint length = ReComHelper.GPParmLength(parm.Channel);

            if (length != 0)
            {
                // Insert Index
                data[offset] = (byte)((parm.Index >> 8) & 0xFF);
                data[offset + 1] = (byte)((parm.Index) & 0xFF);
                // Insert Length
                data[offset + 2] = (byte)((length) & 0xFF);
                // Past the 3 header bytes; Index 0x0102 with a 2-byte value writes 01 02 02
                // followed by the two value bytes and returns offset + 5.
                offset += 3;

                // Insert value
                offset = ReComHelper.AddGPValue(parm.Channel, offset, data);

            }
            return offset;

        }




        /// <summary>
        /// Configures the Set Table Function
        /// </summary>
        /// <param name="direction">direction of the transmit Table</param>
        /// <returns></returns>
        static public RemanMessage SetAllTable(byte direction, ObservableCollection<LTDetails> LtList, UInt32 iid)
        {
            int Count = 0;

            UInt32 currentOffset = 0;
            for (int i = 0; i < LtList.Count; i++)
            {
                // Each table entry takes 9 bytes: index, 4-byte big-endian id, the three EEP bytes
                // and the channel.
                Count += 9;
            }


            // One extra byte at position 0 holds direction, and the loop pre-increments
            // currentOffset so entries start at 1; two entries give 19 bytes, and an empty list
            // gives a 1-byte message holding only direction.
            byte[] resultData = new byte[Count + 1];
            resultData[currentOffset] = direction;
            for (int i = 0; i < LtList.Count; i++)
            {
                // RcIndex is cast to byte, so only its low 8 bits are sent.
                resultData[++currentOffset] = (byte)LtList[i].RcIndex;
                resultData[++currentOffset] = (byte)((LtList[i].RcId >> 24) & 0xFF);
                resultData[++currentOffset] = (byte)((LtList[i].RcId >> 16) & 0xFF);
                resultData[++currentOffset] = (byte)((LtList[i].RcId >> 8) & 0xFF);
                resultData[++currentOffset] = (byte)((LtList[i].RcId) & 0xFF);
                resultData[++currentOffset] = LtList[i].RcEep.Rorg;
                resultData[++currentOffset] = LtList[i].RcEep.Func;
                resultData[++currentOffset] = LtList[i].RcEep.Type;
                resultData[++currentOffset] = LtList[i].RcChannel;
            }

            return new RemanMessage((uint)MileBex.Modules.Kernel.Protocol.FunctionCode.SETTABLE, resultData, iid);
        }

        /// <summary>
        /// Configures the Set Table Function
        /// </summary>
        /// <param name="direction">direction of the transmit Table</param>
        /// <returns></returns>
        static public RemanMessage SetTable(byte direction, ObservableCollection<LTDetails> LtList, UInt32 iid)
        {
            int Count = 0;

            UInt32 currentOffset = 0;
            for (int i = 0; i < LtList.Count; i++)
            {
                // Unlike SetAllTable, only checked entries are counted and encoded, with the same
                // 9-byte layout and leading direction byte.
                if (LtList[i].RcChecked)
                {
                    Count += 9;
                }
            }


            byte[] resultData = new byte[Count + 1];
            resultData[currentOffset] = direction;
            for (int i = 0; i < LtList.Count; i++)
            {
                if (LtList[i].RcChecked)
                {
                    resultData[++currentOffset] = (byte)LtList[i].RcIndex;
                    resultData[++currentOffset] = (byte)((LtList[i].RcId >> 24) & 0xFF);
                    resultData[++currentOffset] = (byte)((LtList[i].RcId >> 16) & 0xFF);
                    resultData[++currentOffset] = (byte)((LtList[i].RcId >> 8) & 0xFF);
                    resultData[++currentOffset] = (byte)((LtList[i].RcId) & 0xFF);
                    resultData[++currentOffset] = LtList[i].RcEep.Rorg;
                    resultData[++currentOffset] = LtList[i].RcEep.Func;
                    resultData[++currentOffset] = LtList[i].RcEep.Type;
                    resultData[++currentOffset] = LtList[i].RcChannel;
                    // Clearing the flag means a repeated call without re-checking entries sends
                    // only the direction byte.
                    LtList[i].RcChecked = false;
                }
            }



            return new RemanMessage((uint)MileBex.Modules.Kernel.Protocol.FunctionCode.SETTABLE, resultData, iid);
        }


        /// <summary>
        /// Checks whether the length of the data array fits the specification of the given
        /// packet type and data
        /// </summary>
        /// <param name="reman"></param>
        /// <returns></returns>
        public static bool IsValidSize(RemanMessage reman)
        {

            // A null message, or null Data for any function code other than SETTINGSEND, is
            // invalid; SETTINGSEND is accepted whatever its data, even null.
            if (reman == null || (reman.Data == null && reman.FunctionCode != (uint)Kernel.Protocol.FunctionCode.SETTINGSEND))
            {
                return false;
            }

            switch (reman.FunctionCode)
            {
                case (uint)Kernel.Protocol.FunctionCode.SETTINGSEND:
                    return true;
                case (uint)Kernel.Protocol.FunctionCode.REQUESTTELID:
                    return reman.Data.Length == 0;
                case (uint)Kernel.Protocol.FunctionCode.TELEGRAM:
                    return reman.Data.Length == 5;
                case (uint)Kernel.Protocol.FunctionCode.REQUESTTABLE:
                    return reman.Data.Length == 3;
                case (uint)Kernel.Protocol.FunctionCode.TABLE:
                    // Expects a direction byte plus whole 9-byte entries, as the table builders
                    // produce; empty data gives -1 % 9 = -1 in C#, so it fails, while a lone
                    // direction byte passes.
                    return (reman.Data.Length - 1) % 9 == 0;
                case (uint)Kernel.Protocol.FunctionCode.SETTABLE:
                    return (reman.Data.Length - 1) % 9 == 0;
                case (uint)Kernel.Protocol.FunctionCode.CONFIGPARMSET:
                    return reman.Data.Length == 2;
                case (uint)Kernel.Protocol.FunctionCode.CONFIGPARMRESP:
                    return reman.Data.Length > 2;
                case (uint)Kernel.Protocol.FunctionCode.CONFIGPARMSETRESP:
                    return reman.Data.Length > 2;
                case (uint)Kernel.Protocol.FunctionCode.LEARNMODESET:
                    return reman.Data.Length == 2;
                case (uint)Kernel.Protocol.FunctionCode.CONFIGPARMREQ:
                    return reman.Data.Length == 1;
                case (uint)Kernel.Protocol.FunctionCode.INDICATOR:
                    return reman.Data.Length == 5;
                case (uint)Kernel.Protocol.FunctionCode.DEVICECONFIGSET:
                case (uint)Kernel.Protocol.FunctionCode.DEVICECONFIG:
                    // Walks records of 2 index bytes, 1 length byte and that many value bytes: pos
                    // is moved past the value by the length byte, then the loop adds the 3 header
                    // bytes, and the data is valid only if some record ends exactly at
                    // Data.Length. Five bytes with a length byte of 2 at index 2 give pos 2 and 2
                    // + 3 = 5, so they pass; empty data fails.
                    for (uint pos = 0; pos + 2 < reman.Data.Length; pos += 3)
                    {
                        pos += reman.Data[pos + 2];
                        if (pos + 3 == reman.Data.Length) return true;
                    }
                    return false;
                case (uint)Kernel.Protocol.FunctionCode.LINKCONFIGREQ:
                    return reman.Data.Length == 7;
                case (uint)Kernel.Protocol.FunctionCode.LINKCONFIGSET:
                case (uint)Kernel.Protocol.FunctionCode.LINKCONFIG:
                    // Same walk after 2 leading bytes; seven bytes with a length byte of 2 at
                    // index 4 reach pos 4 and 4 + 3 = 7, so they pass.
                    for (uint pos = 2; pos + 2 < reman.Data.Length; pos += 3)
                    {
                        pos += reman.Data[pos + 2];
                        if (pos + 3 == reman.Data.Length) return true;
                    }
                    return false;
                case (uint)Kernel.Protocol.FunctionCode.UNEXPECTED:
                case (uint)Kernel.Protocol.FunctionCode.RADIOLINKTEST:
                case (uint)Kernel.Protocol.FunctionCode.APPLYCHANGES:
                    return reman.Data.Length == 1;
                case (uint)Kernel.Protocol.FunctionCode.FWUPDATESET:
                    return reman.Data.Length == 0;
                case (uint)Kernel.Protocol.FunctionCode.PRODUCTID:
                    return reman.Data.Length == 6;
                case (uint)Kernel.Protocol.FunctionCode.FWVERSREQ:
                    return reman.Data.Length == 0;
                case (uint)Kernel.Protocol.FunctionCode.FWUPDATE:
                    return reman.Data.Length == 1;
                case (uint)Kernel.Protocol.FunctionCode.FWVER:
                    return reman.Data.Length == 5;
                case (uint)Kernel.Protocol.FunctionCode.FWUPDATERESP:
                    return reman.Data.Length == 1;
                // Any function code not listed above is rejected.
                default:
                    return false;
            }




        }
        #endregion
    }
}
