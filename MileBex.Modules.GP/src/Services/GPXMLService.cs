/*
 * Decodes telegram bytes into a tree of profile items and builds GPProfile objects from teach-in
 * messages. A full decode stores the telegram's data, status, timestamp and history flag in
 * fields, clears every item's HasNewValue flag, decodes each top-level child, then copies items
 * that received values into the profile's item list. The selective decode does the same but reads
 * from the telegram itself which children are present. All decode methods share those fields, so
 * one decode must finish before the next starts. ParseTeachIn walks bit-packed channel descriptors
 * and lays the resulting items end to end in the data telegram.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using MileBex.Infrastructure.Converters;
using MileBex.Infrastructure.Helpers;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Protocol.GPChannel;
using MileBex.Modules.Kernel.Services;
using Microsoft.Practices.Composite.Events;

namespace MileBex.Modules.GP.Services {
    public class GPXMLService : IGPXMLService {
        private readonly IEventAggregator eventAggregator;
        private readonly ICommunicationService communicationService;
        private readonly INetworkNodesService nodeService;
        private readonly IRenleZoService renlezoService;
        /// <summary>
        /// One parser instance is reused and its fields are reset at the start of each channel
        /// walk, so messages must be parsed one at a time.
        /// </summary>
        private ParseTeachIn parser = new ParseTeachIn();

        public GPXMLService(IEventAggregator eventAggregator,
            IRenleZoService renlezoService,
            ICommunicationService communicationService, INetworkNodesService nodeService) {
            this.eventAggregator = eventAggregator;
            this.communicationService = communicationService;
            this.nodeService = nodeService;
            this.renlezoService = renlezoService;
        }


        /// <summary>
        /// Per-decode state written by the public entry points and read by the recursive decode and
        /// SetValue; it holds whatever the last call stored.
        /// </summary>
        private byte[] rawData;
        /// <summary>
        /// One-byte buffer for the telegram status, so items flagged IsStatus decode from it
        /// instead of the data bytes (see GenericItemExtensions.GetValue).
        /// </summary>
        private byte[] status = new byte[1];
        private bool _addValues;
        private DateTime _time;
        /// <summary>
        /// Target of UpdateItemDictionary; only the telegram-level entry points set it, and the
        /// single-item overload never touches it.
        /// </summary>
        private GPProfile profile;

        private ProfileItem LoadProfItem(XElement e) {
            return new ProfileItem {
                Name = e.Element("title").Value,
                Number = Utility.ParseInt(e.Element("number").Value, 0)
            };
        }
        
        public void InterpretData(GPProfile profile, GenericItem genericItem, Telegram t, bool addValues) {
            // A null telegram, or one whose Choice is neither the profile's RORG nor 50, leaves
            // the tree and the profile unchanged.
            if (t == null || (t.Choice != profile.RORG && t.Choice != 50))
                return;

            this.profile = profile;
            rawData = t.Data;
            status[0] = t.Status;
            _addValues = addValues;
            _time = t.Timestamp;
            // Flags are cleared before decoding so that UpdateItemDictionary afterwards sees only
            // the items this telegram set.
            InitProfileTree(genericItem);
            // Only direct children are decoded here; nested children such as enum entries or a
            // scale item are read during their parent's decode.
            foreach (var child in genericItem.Children)
                InterpretData(child);
            UpdateItemDictionary(genericItem);
        }

        /// <summary>
        /// Works depth-first, so every descendant is reset, not only the top-level children.
        /// </summary>
        public void InitProfileTree(GenericItem item) {
            item.HasNewValue = false;
            foreach (var child in item.Children) {
                InitProfileTree(child);
            }
        }

        public void UpdateItemDictionary(GenericItem item) {
            // Status items and everything under them are never added to the profile.
            if (item is NumericItem && ((NumericItem)item).IsStatus)
                return;

            // An item with a new value is registered and its subtree is not searched further;
            // otherwise the search descends. ItemSet guards by ident, so an item decoded in two
            // telegrams, or two items sharing ident 3, add only one entry to Items.
            if (item.HasNewValue) {
                if (!profile.ItemSet.Contains(item.ident)) {
                    profile.ItemSet.Add(item.ident);
                    profile.Items.Add(item);
                }
                return;
            }
            foreach (var child in item.Children) {
                UpdateItemDictionary(child);
            }
         

        }


        /// <summary>
        /// Decodes one item from the given telegram fields; EEPXMLService decodes its items through
        /// this too.
        /// </summary>
        public object InterpretData(GenericItem item, byte[] data, byte[] status, bool addValues, DateTime time) {
            // Unlike the telegram overload, this replaces the status array with the caller's. It
            // neither clears HasNewValue flags nor updates the profile's items.
            rawData = data;
            this.status = status;
            _addValues = addValues;
            _time = time;
            return InterpretData(item);
        }

        public object InterpretData(GenericItem item) {
            if (item is EnumItem) {
                // The as-cast yields null when the raw value is not a boxed long, and the item is
                // then left untouched.
                var val = item.GetValue(rawData, status) as long?;
                if (!val.HasValue)
                    return null;
                // The label of an earlier telegram is dropped, so a value that matches no entry
                // shows as its raw number.
                item.Value = null;
                // Entries are checked in order. A default entry sets the label but the search goes
                // on. The first entry whose min–max range holds the value, or whose value equals
                // it under a nonzero mask, wins and ends the search. With the 0xff masks built by
                // ParseTeachIn, raw 3 matches the entry whose value is 3.
                foreach (var child in item.Children) {
                    var enumVal = child as EnumValueItem;
                    if (enumVal != null) {
                        if (enumVal.isDefault) item.Value = child.Name;
                        if (enumVal.min <= val &&
                            enumVal.max >= val) {
                            item.Value = child.Name;
                            break;
                        }
                        var mask = (long) enumVal.mask;
                        if ((enumVal.value & mask) == (val & mask) &&
                            mask != 0) {
                            item.Value = child.Name;
                            break;
                        }
                    }
                }
                item.HasNewValue = true;
                // Without a label, the raw number is always added to history whatever _addValues
                // says, and it is returned as a long. With a label, history is kept only when
                // _addValues is set, and the label is returned.
                if (item.Value == null) {
                    item.AddValue(_time, Convert.ToDouble(val.Value));
                    return val;
                }
                if (_addValues)
                    item.AddValue(_time, Convert.ToDouble(val.Value));
                return item.Value;
            } else {
                var val = item.GetValue(rawData, status);
                // Only the first child can act as a scale, and only integer raw values are scaled:
                // raw 200 with multiplier 0.5 and offset -10 gives 90.0.
                if (item.Children.Count > 0) {
                    var scale = item.Children[0] as ScaleItem;
                    if (scale != null && val is long) 
                        val = Convert.ToDouble((long) val)*scale.multiplier + scale.offset;
                }
                
                SetValue(item, val);
                return val;
            }
        }

        /// <summary>
        /// Selective layout: bits 0–3 hold how many entries follow, and each entry is a 6-bit child
        /// index followed at once by that child's value, size bits long. For count 2 and a first
        /// child of size 8, its index sits at bits 4–9, its value at 10–17 and the next index at
        /// 18–23.
        /// </summary>
        public void InterpretSelectiveData(GPProfile profile, GenericItem genericItem, Telegram t, bool addValues) {
            this.profile = profile;
            rawData = t.Data;
            status[0] = t.Status;
            _addValues = addValues;
            _time = t.Timestamp;
            InitProfileTree(genericItem);
            var count = Convert.ToByte(BitVal.GetRawValue(0, 4, t.Data));
            var offset = 4;
            for (var i = 0; i < count; i++) {
                byte idx = 0;
                // A read past the data ends the loop early, and the entries decoded so far are
                // kept and still registered.
                try {
                    idx = Convert.ToByte(BitVal.GetRawValue(offset, 6, t.Data));
                }
                catch (ArgumentOutOfRangeException) {
                    break;
                }
                offset += 6;
                // An index beyond the children list also ends the loop, since later entries can no
                // longer be located.
                if (genericItem.Children.Count <= idx) break;
                var item = genericItem.Children[idx];
                // The child's offset is moved to where its value sits in this telegram and
                // restored afterwards, so full telegrams still decode it at its usual position.
                var originalOffset = item.offset;
                item.offset = offset;
                InterpretData(item);
                item.offset = originalOffset;
                offset += item.size;
            }
            UpdateItemDictionary(genericItem);
        }

        private void SetValue(GenericItem item, object val) {
            // A null value changes nothing, so HasNewValue stays false and UpdateItemDictionary
            // skips the item.
            if (val != null) {
                if (val is double || val is long)
                    item.val = Convert.ToDouble(val);
                // History and unit text are produced only when _addValues is set. The unit text
                // casts to NumericItem, so in that case numeric values must come from NumericItem
                // instances.
                if (_addValues && val is Double)
                    item.AddValue(_time, (double)val);
                if (_addValues && val is Int64)
                    item.AddValue(_time, Convert.ToDouble((Int64)val));

                
                // Example: 21.456 with units V gives "21.46 V", and a long 7 gives "7 V".
                if (_addValues && val is double)
                    item.Value = string.Format("{0:0.00} {1}",
                                               val,
                                               ((NumericItem)item).Units);
                if (_addValues && val is long)
                    item.Value = string.Format("{0} {1}",
                                               val,
                                               ((NumericItem)item).Units);

                // A stringFormat replaces the unit text and applies even when _addValues is false.
                if (item.stringFormat != null) {
                    item.Value = string.Format(item.stringFormat, val);
                }
                item.HasNewValue = true;
            }
        }

        public void InterpretTeachInMsg(byte[] data, NetworkNode node)
        {
            var prof = parser.Parse(data);
            // The node's GPProfile extension is replaced only when the parsed profile does not
            // equal the stored one, and it is cleared before the new profile is set.
            if (!prof.Equals(node.GetExtension<GPProfile>()))
            {
                node.SetExtension<GPProfile>(null);
                node.SetExtension<GPProfile>(prof);
            }
        }
    }

    /// <summary>
    /// Bit-level parser for teach-in messages made of a 16-bit header followed by channel
    /// descriptors, each starting with a 2-bit channel type.
    /// </summary>
    class ParseTeachIn {
        /// <summary>
        /// Running bit position in the data telegram where the next channel's value starts, so
        /// channels are laid end to end in descriptor order.
        /// </summary>
        int offsetForData = 0;
        /// <summary>
        /// Set by a teach channel with signal 1 to stop the descriptor walk.
        /// </summary>
        bool incomingFlag = false;
        /// <summary>
        /// Ident given to the next data, flag or enum item; teach channels take none.
        /// </summary>
        int channelNumber = 0;

        /// <summary>
        /// Bit offsets in the message header: an 11-bit manufacturer ID and one direction bit, then
        /// a purpose field; descriptors start at bit 16.
        /// </summary>
        private enum OffsetHeader {
            MANUFACTURER_ID = 0,
            DATA_DIRECTION = 11,
            PURPOSE = 12,      
            SIZE = 16
        }
        /// <summary>
        /// Offsets within a teach descriptor. Its fixed part ends at bit 18, after the 8-bit
        /// length, and is followed by length bytes.
        /// </summary>
        private enum OffsetTeach {
            CHANNEL_TYPE = 0,
            SIGNAL_TYPE = 2,
            LENGTH = 10
        }
        /// <summary>
        /// Offsets within a data descriptor: 8-bit signal type at 2, 2-bit value type at 10, 4-bit
        /// resolution code at 12, then a signed 8-bit minimum, a 4-bit scaling code, a signed 8-bit
        /// maximum and another 4-bit scaling code, 40 bits in all.
        /// </summary>
        private enum OffsetData {
            CHANNEL_TYPE = 0,
            SIGNAL_TYPE = 2,
            VALUE_TYPE = 10,
            RESOLUTION = 12,
            ENG_MIN = 16,
            SCALE_MIN = 24,
            ENG_MAX = 28,
            SCALE_MAX = 36,
            SIZE = 40
        }
        /// <summary>
        /// Enum descriptor: 16 bits, ending after the 4-bit resolution code.
        /// </summary>
        private enum OffsetEnum {
            CHANNEL_TYPE = 0,
            SIGNAL_TYPE = 2,
            VALUE_TYPE = 10,
            RESOLUTION = 12,
            SIZE = 16
        }
        /// <summary>
        /// Flag descriptor: 12 bits, ending after the 2-bit value type.
        /// </summary>
        private enum OffsetFlag {
            CHANNEL_TYPE = 0,
            SIGNAL_TYPE = 2,
            VALUE_TYPE = 10,
            SIZE = 12
        }

        #region parseChannel methods

        private void ParseTeachInDataChannels(GPProfile profile, byte[] data) {
            offsetForData = 0;
            channelNumber = 0;
            incomingFlag = false;
            GpChannelTypeEnum channelType;

            // Descriptors begin right after the 16-bit header, and each channel parser returns its
            // descriptor's size in bits to advance by.
            var curOffset = (int) OffsetHeader.SIZE;
            var stop = data.Length*8;
            // The walk ends at the end of the data, after a teach channel with signal 1, on an
            // undefined channel type, or when a read throws ArgumentOutOfRangeException, as
            // happens with a descriptor cut short by the end of the message.
            while(curOffset < stop && !incomingFlag) {
                try {
                    var ct = BitVal.GetRawValue(curOffset, 2, data);
                    if (Enum.IsDefined(typeof (GpChannelTypeEnum), (int) ct))
                        channelType = (GpChannelTypeEnum) ct;
                    else break;
                    switch (channelType) {
                        case GpChannelTypeEnum.TEACH_IN:
                            curOffset += ParseTeachChannel(profile, curOffset, data);
                            break;
                        case GpChannelTypeEnum.DATA:
                            curOffset += ParseDataChannel(profile, curOffset, data);
                            break;
                        case GpChannelTypeEnum.STATUS:
                            curOffset += ParseFlagChannel(profile, curOffset, data);
                            break;
                        case GpChannelTypeEnum.ENUM:
                            curOffset += ParseEnumChannel(profile, curOffset, data);
                            break;
                    }

                }
                catch (ArgumentOutOfRangeException) {
                    break;
                }
            }
        }

        private int ParseEnumChannel(GPProfile profile, int curOffset, byte[] data) {
            var sig = BitVal.GetRawValue((int) OffsetEnum.SIGNAL_TYPE + curOffset, 8, data);
            var name = ChannelTable.GetEnumChName(sig);
            // The 4-bit resolution code is mapped by ChannelTable to the value's width in bits.
            var resolution =
                Convert.ToByte(BitVal.GetRawValue((int) OffsetEnum.RESOLUTION + curOffset, 4, data));
            resolution = ChannelTable.GetResolution(resolution);
            // scaleMax is the largest raw value, e.g. 15 for a 4-bit channel.
            var item = new EnumItem() {
                Name = name,
                offset = offsetForData,
                size = resolution,
                ident = channelNumber,
                scaleMin = 0,
                scaleMax = (Math.Pow(2, resolution) - 1)
            };

            // One entry is added for each index from 0 to resolution-1, and each is matched by
            // exact value through mask 0xff.
            for (var ix = 0; ix < resolution; ix++) {
                item.Children.Add(
                    new EnumValueItem {
                        value = ix,
                        mask = 0xff,
                        Name = ChannelTable.GetEnumSig(sig, ix)
                    });
            }

            // The 2-bit value type is turned into text only for the description.
            var valueType =
                (GpValueTypeEnum)
                Convert.ToByte(BitVal.GetRawValue((int) OffsetEnum.VALUE_TYPE + curOffset, 2, data));
            var valueTypeConv = new DescriptionToString();
            var valueTypeStr = (string)valueTypeConv.Convert(valueType, null, null, null);

            item.Description =
                string.Format(
                    " Channel description: Value type: {0} Resolution: {1}",
                    valueTypeStr,
                    resolution);

            profile.Profile.Children.Add(item);

            // Advancing both counters places the next channel's value directly after this one.
            channelNumber++;
            offsetForData += resolution;
            return (int) OffsetEnum.SIZE;
        }

        private int ParseFlagChannel(GPProfile profile, int curOffset, byte[] data) {
            var statusSig = BitVal.GetRawValue((int) OffsetFlag.SIGNAL_TYPE + curOffset, 8, data);
            var name = ChannelTable.GetFlagChName(statusSig);
            // A flag channel is a one-bit enum with labels for 0 and 1.
            var item = new EnumItem() {
                Name = name,
                offset = offsetForData,
                size = 1,
                ident = channelNumber,
                scaleMin = 0,
                scaleMax = 1
            };
            item.Children.Add(new EnumValueItem
                                  {value = 0, mask = 0xff, Name = ChannelTable.GetFlagVal0(statusSig)});
            item.Children.Add(new EnumValueItem
                                  {value = 1, mask = 0xff, Name = ChannelTable.GetFlagVal1(statusSig)});

            var valueType =
                (GpValueTypeEnum)
                Convert.ToByte(BitVal.GetRawValue((int) OffsetFlag.VALUE_TYPE + curOffset, 2, data));
            var valueTypeConv = new DescriptionToString();
            var valueTypeStr = (string)valueTypeConv.Convert(valueType, null, null, null);

            item.Description = string.Format(" Channel description: Value type: {0}", valueTypeStr);

            profile.Profile.Children.Add(item);

            offsetForData++;
            channelNumber++;

            return (int) OffsetFlag.SIZE;
        }

        private int ParseDataChannel(GPProfile profile, int curOffset, byte[] data) {


            var signal = BitVal.GetRawValue((int) OffsetData.SIGNAL_TYPE + curOffset, 8, data);
            var name = ChannelTable.GetChName(signal);
            var unit = ChannelTable.GetChUnit(signal);
            sbyte engMin = 0;
            sbyte engMax = 0;
            // Engineering limits are signed 8-bit values: 0xFE gives -((0xFF - 0xFE) + 1) = -2,
            // 0x80 gives -128, and 0x7F stays 127.
            var hex = Convert.ToByte(BitVal.GetRawValue((int) OffsetData.ENG_MIN + curOffset, 8, data));
            if (hex > 0x7F)
                engMin = (sbyte) (-((0xFF - hex) + 1));
            else
                engMin = (sbyte) hex;

            hex = Convert.ToByte(BitVal.GetRawValue((int) OffsetData.ENG_MAX + curOffset, 8, data));
            if (hex > 0x7F)
                engMax = (sbyte) (-((0xFF - hex) + 1));
            else
                engMax = (sbyte) hex;

            // Each limit is multiplied by the factor that ChannelTable gives for its 4-bit scaling
            // code.
            var scaleMin = ChannelTable.GetScalingValue(BitVal.GetRawValue((int) OffsetData.SCALE_MIN + curOffset, 4, data))*
                           engMin;
            var scaleMax = ChannelTable.GetScalingValue(BitVal.GetRawValue((int) OffsetData.SCALE_MAX + curOffset, 4, data))*
                           engMax;
            var resolution =
                Convert.ToByte(BitVal.GetRawValue((int) OffsetData.RESOLUTION + curOffset, 4, data));
            resolution = ChannelTable.GetResolution(resolution);
            // Raw values span 0 to 2^resolution - 1, e.g. 1023 for a 10-bit channel; the item
            // holds both this raw range and the scaled range.
            var rangeMax = (long) (Math.Pow(2, resolution) - 1);

            var item = new GpNumericItem() {
                type = NumericTypeEnum.GP,
                offset = offsetForData,
                size = resolution,
                Name = name,
                Units = unit,
                rangeMin = 0,
                rangeMax = rangeMax,
                scaleMin = scaleMin,
                scaleMax = scaleMax,
                ident = channelNumber
            };
            channelNumber++;
            var valueType =
                (GpValueTypeEnum)
                Convert.ToByte(BitVal.GetRawValue((int) OffsetData.VALUE_TYPE + curOffset, 2, data));
            var valueTypeConv = new DescriptionToString();
            var valueTypeStr = (string)valueTypeConv.Convert(valueType, null, null, null);

            item.Description =
                string.Format(
                    " Channel description: Value type: {0} Resolution: {1} Scaling minimum: {2} Scaling maximum: {3}",
                    valueTypeStr,
                    resolution,
                    scaleMin,
                    scaleMax);

            profile.Profile.Children.Add(item);
            offsetForData += resolution;
            return (int) OffsetData.SIZE;
        }

        /// <summary>
        /// Teach channels add no item and leave the data offset unchanged.
        /// </summary>
        private int ParseTeachChannel(GPProfile profile, int curOffset, byte[] data) {
            var signal = BitVal.GetRawValue((int) OffsetTeach.SIGNAL_TYPE + curOffset, 8, data);
            var sig = (byte) signal;
            var length = BitVal.GetRawValue((int) OffsetTeach.LENGTH + curOffset, 8, data);
            // Signal 1 marks the last descriptor to read.
            if (sig == 1)

                incomingFlag = true;
            // Signal 2 carries the product ID in the length bytes that start at bit 18 of the
            // descriptor.
            if (sig == 2) {

                profile.ProductID =
                    (int) BitVal.GetRawValue(18 + curOffset, (int) length*8, data);
            }
            // Descriptor size is 18 fixed bits plus the payload, e.g. 50 bits for length 4.
            return 18 + 8*((int) length);
        }

        #endregion

        public ParseTeachIn() {
        }

        internal GPProfile Parse(byte[] data) {
            var ret = new GPProfile();
            ret.Profile = new ProfileItem();
            ret.TeachInData = data;
            ret.Manufacturer = Convert.ToInt32(BitVal.GetRawValue((int) OffsetHeader.MANUFACTURER_ID, 11, data));
            ret.DataDir = Convert.ToBoolean(BitVal.GetRawValue((int) OffsetHeader.DATA_DIRECTION, 1, data));
            // ProductID stays 0 unless a teach channel with signal 2 sets it. RORG is always
            // ERP2.Explorative, and the raw bytes are kept as TeachInData.
            ret.ProductID = 0;
            ParseTeachInDataChannels(ret, data);
            ret.RORG = ERP2.Explorative;
            return ret;
        }
    }
}
