/*
 * Reads a device description XML file into a DeviceDescriptionItem. The root Renlezo_Devices
 * element must hold a Device element, whose Product_ID, Name and Description are read before its
 * Device_Parameters and Index_Linked_Parameters sections. Each Param element becomes a
 * ConfigParameterItem whose channel is built from a Data, Flag, Enum or Private child. Linked
 * parameters are first collected by index, then copied per EEP into incoming and outgoing tables
 * according to each LinkEntry's Direction. The description is built in instance fields, and each
 * LoadXML call starts a fresh one.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Infrastructure.Helpers;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Protocol.GPChannel;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.Kernel.Network;
using System.Collections.Generic;
using MileBex.Modules.RemoteManagement.Services;

namespace MileBex.Modules.RemoteCommissioning.Services
{
    /// <summary>
    /// Defines methods for parsing device description files.
    /// </summary>
    public class RecomXMLService : IRecomXMLService
    {
        #region Constructors

        /// <summary>
        /// The default constructor of the XML service.
        /// </summary>
        public RecomXMLService() { }

        /// <summary>
        /// The constructor of the XML service.
        /// </summary>
        public RecomXMLService(IEventAggregator eventAggregator,
            IRenleZoService renlezoService,
            ICommunicationService communicationService,
            INetworkNodesService nodeService)
        {
            this.eventAggregator = eventAggregator;
            this.communicationService = communicationService;
            this.nodeService = nodeService;
            this.renlezoService = renlezoService;
        }

        /// <summary>
        /// Loads the device description from the given XML file.
        /// </summary>
        public DeviceDescriptionItem LoadXML(string xmlFile)
        {
            // SetLineInfo keeps line numbers on every element so the channel parsers can report
            // the line of an invalid default value; without it they would report -1.
            XDocument doc = XDocument.Load(xmlFile, LoadOptions.SetLineInfo);
            var root = doc.Element("Renlezo_Devices");

            // A missing or misnamed root ends the load with XmlException before any parsing
            // starts.
            if (root == null)
                throw new XmlException("Root element Renlezo_Devices not found, are you sure this is a DDF?");

            // LoadDevice builds a new description in the deviceDescription field, which is what
            // gets returned here; a null Device element makes it throw.
            LoadDevice(root.Element("Device"));
            return deviceDescription;
        }

        #endregion Constructors

        #region Methods

        private void LoadDevice(XElement xElement)
        {
            if (xElement == null)
                throw new XmlException("No Root tag <Renlezo_Devices> found.");

            // A fresh item per load keeps parameters from an earlier file from mixing into this
            // one.
            deviceDescription = new DeviceDescriptionItem();

            deviceDescription.ProductID = Utility.ParseUInt(XMLHelper.GetAttributeValue(xElement, "Product_ID"), 0);
            deviceDescription.Name = XMLHelper.GetElementValue(xElement, "Name");
            deviceDescription.Description = XMLHelper.GetElementValue(xElement, "Description");
            // device parameters
            ParseDeviceParameters(xElement.Element("Device_Parameters"));
            // index linked parameters
            ParseLinkedParameters(xElement.Element("Index_Linked_Parameters"));
        }

        /// <summary>
        /// Works in two passes: first every Param under Parameters is stored in linkedParameters by
        /// its index, then each LinkEntry names EEPs and parameter indexes, and every named EEP
        /// gets its own list of copies of those parameters. A missing section returns early and
        /// leaves linkedParameters as an earlier load set it.
        /// </summary>
        private void ParseLinkedParameters(XElement xElement)
        {
            if (xElement == null)
                return;

            // Rebuilt per call, so only indexes defined in this file can be resolved by the
            // LinkEntry pass below.
            linkedParameters = new System.Collections.Generic.Dictionary<uint, Kernel.Protocol.ConfigParameterItem>();

            // parse parameters definitions
            var parameters = xElement.Element("Parameters");
            if (parameters != null)
            {
                var paramNode = parameters.Elements("Param");
                foreach (var xparam in paramNode)
                {
                    // ParseParameter throws on a missing or non-numeric index attribute, and a
                    // second Param with an index already stored makes the Dictionary.Add below
                    // throw ArgumentException.
                    ConfigParameterItem parameter = ParseParameter(xparam);
                    // don't store parameters that don't have any channel assigned, they are necessary skip keys
                    if (parameter.Channel != null)
                        linkedParameters.Add(parameter.Index, parameter);
                }
            }

            var links = xElement.Element("Links");
            if (links != null)
            {
                var entryNodes = links.Elements("LinkEntry");
                if (entryNodes != null)
                {
                    foreach (var node in entryNodes)
                    {
                        // Each LinkEntry may name several EEPs, and all of them receive the same
                        // parameter indexes.
                        List<EEPType> eeps = this.getEEPs(node);
                        // get links        
                        List<ushort> indexes = new List<ushort>();
                        // Both directions are on by default, so a LinkEntry with no Direction
                        // attribute, or one containing neither word, fills both tables.
                        bool addOutgoing = true;
                        bool addIncoming = true;

                        XAttribute directionAttribute = node.Attribute("Direction");
                        string direction = "";
                        if (directionAttribute != null)
                            direction = directionAttribute.Value;

                        // This is a case-sensitive substring test and Ingoing is checked first, so
                        // a value containing both words fills only the incoming table, and a value
                        // such as "Outgoing only" still turns incoming off.
                        if (direction.Contains("Ingoing"))
                            addOutgoing = false;
                        else if (direction.Contains("Outgoing"))
                            addIncoming = false;

                        foreach (var param in node.Elements("Param"))
                        {
                            // The value is cast to ushort to match the lookup keys used below.
                            ushort index = (ushort)Utility.ParseUInt(XMLHelper.GetAttributeValue(param, "index"), 0);
                            indexes.Add(index);
                        }

                        foreach (EEPType eep in eeps)
                        {
                            List<Kernel.Protocol.ConfigParameterItem> parametersIncoming = new List<ConfigParameterItem>();
                            List<Kernel.Protocol.ConfigParameterItem> parametersOutgoing = new List<ConfigParameterItem>();

                            // Every index must be a key of linkedParameters; an index whose Param
                            // was absent or had no channel throws KeyNotFoundException. Copy is
                            // called once per list, so the incoming and outgoing tables get
                            // separate items.
                            foreach (ushort index in indexes)
                            {
                                parametersIncoming.Add(linkedParameters[index].Copy());
                                parametersOutgoing.Add(linkedParameters[index].Copy());
                            }

                            // A direction that was switched off still had its list built above;
                            // that list is simply not stored.
                            if (addIncoming)
                                deviceDescription.LinkedParametersIncoming.Add(eep, parametersIncoming);
                            if (addOutgoing)
                                deviceDescription.LinkedParametersOutgoing.Add(eep, parametersOutgoing);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every EEP child of a LinkEntry, narrowing the Rorg, Type and Func child values to
        /// byte. An entry with no EEP children yields an empty list, so its parameters are linked
        /// to nothing.
        /// </summary>
        private List<EEPType> getEEPs(XElement linkEntry)
        {
            List<EEPType> eeps = new List<EEPType>();

            var eepNodes = linkEntry.Elements("EEP");
            if (eepNodes != null)
            {
                byte rorg, type, func;

                foreach (var node in eepNodes)
                {
                    rorg = (byte)Utility.ParseUInt(XMLHelper.GetElementValue(node, "Rorg"), 0);
                    type = (byte)Utility.ParseUInt(XMLHelper.GetElementValue(node, "Type"), 0);
                    func = (byte)Utility.ParseUInt(XMLHelper.GetElementValue(node, "Func"), 0);

                    // The constructor takes func before type, the reverse of the order in which
                    // the values are read above.
                    eeps.Add(new EEPType(rorg, func, type));
                }
            }

            return eeps;
        }

        /// <summary>
        /// Device parameters are added in document order, and a Param without a channel is dropped.
        /// </summary>
        private void ParseDeviceParameters(XElement xElement)
        {
            if (xElement == null)
                return;

            var paramCollection = xElement.Element("Parameters");
            if (paramCollection != null)
            {
                var paramNode = paramCollection.Elements("Param");
                foreach (var xparam in paramNode)
                {
                    ConfigParameterItem parameter = ParseParameter(xparam);
                    if (parameter == null)
                    {
                        throw new Exception(string.Format("The parsed xml contains an invalid DeviceParamater:\n {0}", xparam.ToString()));
                    }
                    // don't store parameters that don't have any channel assigned, they are necessary skip keys
                    if (parameter.Channel != null)
                        deviceDescription.DeviceParameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// A private channel takes a resolution and an unsigned default value with no validity
        /// check, unlike the other channel types.
        /// </summary>
        private GPChannel ParsePrivateChannel(XElement channelElement)
        {
            var chan = new PrivateChannel();
            uint resolution = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Resolution"), 0);

            // private resolution is equal to enumeration resolution
            chan.Resolution = (GpResolutionTypeEnum)resolution;
            uint value = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Default_Value"), 0);
            chan.Value = value;
            return chan;
        }

        /// <summary>
        /// The default value is checked against a channel built from signal type, resolution and
        /// value type before any enumeration entries are attached, so the EnumList contents play no
        /// part in that check.
        /// </summary>
        private GPChannel ParseEnumChannel(XElement channelElement)
        {
            uint resolution = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Resolution"), 0);
            int value = Utility.ParseInt(XMLHelper.GetElementValue(channelElement, "Default_Value"), 0);
            uint signalType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Signal_Type"), 0);
            uint valueType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Value_Type"), 0);

            EnumChannel chan = new EnumChannel((byte)signalType, (GpResolutionTypeEnum)resolution, (GpValueTypeEnum)valueType);

            // set the enumeration channel default value, but only when the value is valid for the enumeration channel
            if (chan.IsValidValue(value))
                chan.Value = value;
            else
            {
                // XElement implements IXmlLineInfo; HasLineInfo is true only when the document was
                // loaded with SetLineInfo, and otherwise the message shows -1.
                int lineNumber = (channelElement as IXmlLineInfo).HasLineInfo() ? (channelElement as IXmlLineInfo).LineNumber : -1;
                throw new XmlException(string.Format("The parsed xml contains an invalid Default value {0}:\n {1}", lineNumber, channelElement));
            }

            var enums = channelElement.Element("EnumList");
            if (enums != null)
            {
                var valueNodes = enums.Elements("Enum_Value");
                var enumList = new System.Collections.Generic.List<EnumEntry>();

                foreach (var node in valueNodes)
                {
                    // Each Enum_Value's index attribute is its numeric value, cast to byte, and
                    // its Description child is the label.
                    byte enumVal = (byte)Utility.ParseUInt(XMLHelper.GetAttributeValue(node, "index"), 0);
                    string enumDesc = XMLHelper.GetElementValue(node, "Description");
                    enumList.Add(new EnumEntry(enumDesc, enumVal));
                }
                // Entries are ordered by value rather than by document order, e.g. indexes 3, 1, 2
                // become 1, 2, 3.
                enumList.Sort((x, y) => { return x.Value.CompareTo(y.Value); });
                chan.EnumValues = enumList;
            }

            return chan;
        }

        /// <summary>
        /// Follows the enumeration pattern without resolution or entries: build the channel,
        /// validate the default, then return it.
        /// </summary>
        private GPChannel ParseFlagChannel(XElement channelElement)
        {
            int value = Utility.ParseInt(XMLHelper.GetElementValue(channelElement, "Default_Value"), 0);
            uint signalType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Signal_Type"), 0);
            uint valueType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Value_Type"), 0);

            FlagChannel chan = new FlagChannel((byte)signalType, (GpValueTypeEnum)valueType);

            // set the flag channel default value, but only when the value is valid for the flag channel
            if (chan.IsValidValue(value))
                chan.Value = value;
            else
            {
                int lineNumber = (channelElement as IXmlLineInfo).HasLineInfo() ? (channelElement as IXmlLineInfo).LineNumber : -1;

                throw new XmlException(string.Format("The parsed xml contains an invalid Default value {0}:\n {1}",
                    lineNumber, channelElement));
            }
            return chan;
        }

        /// <summary>
        /// Reads eight child values and builds the channel before validating the default, because
        /// the valid range comes from the channel's own settings.
        /// </summary>
        private GPChannel ParseDataChannel(XElement channelElement)
        {
            uint resolution = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Resolution"), 0);
            double value = Utility.ParseDouble(XMLHelper.GetElementValue(channelElement, "Default_Value"), 0);
            uint signalType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Signal_Type"), 0);
            uint valueType = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Value_Type"), 0);
            int engineeringMinimum = Utility.ParseInt(XMLHelper.GetElementValue(channelElement, "Eng_Min"), 0);
            int engineeringMaximum = Utility.ParseInt(XMLHelper.GetElementValue(channelElement, "Eng_Max"), 0);
            uint scaleMinimum = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Scale_Min"), 0);
            uint scaleMaximum = Utility.ParseUInt(XMLHelper.GetElementValue(channelElement, "Scale_Max"), 0);
            // Scale_Min and Scale_Max are parsed as numbers and cast to GpScalingTypeEnum, while
            // Eng_Min and Eng_Max are narrowed to sbyte, so engineering limits outside -128..127
            // do not keep their value.
            DataChannel chan = new DataChannel((byte)signalType, (GpValueTypeEnum)valueType,
                (GpResolutionTypeEnum)resolution, (GpScalingTypeEnum)scaleMinimum,
                (GpScalingTypeEnum)scaleMaximum, (sbyte)engineeringMinimum, (sbyte)engineeringMaximum);

            if (chan.IsValidValue(value))
                chan.Value = value;
            else
            {
                int lineNumber = (channelElement as IXmlLineInfo).HasLineInfo() ? (channelElement as IXmlLineInfo).LineNumber : -1;
                throw new XmlException(string.Format("The parsed xml contains an invalid Default value {0}:\n {1}",
                    lineNumber, channelElement));
            }
            return chan;
        }

        /// <summary>
        /// The index is parsed with ushort.Parse, which throws on text that isn't a whole number in
        /// 0..65535. The channel elements are tried in the order Data, Flag, Enum, Private, and
        /// each match overwrites Channel, so the last one present wins; Data plus Enum, for
        /// example, yields an enumeration channel. With none present, Channel keeps whatever the
        /// new item holds, and callers drop items whose Channel is null.
        /// </summary>
        private ConfigParameterItem ParseParameter(XElement parameter)
        {
            ConfigParameterItem cpi = new ConfigParameterItem();
            cpi.Index = ushort.Parse(XMLHelper.GetAttributeValue(parameter, "index"));
            cpi.Description = XMLHelper.GetElementValue(parameter, "Description");

            // try parsing the channel types
            XElement channelElement = parameter.Element("Data");
            if (channelElement != null)
                cpi.Channel = ParseDataChannel(channelElement);
            channelElement = parameter.Element("Flag");
            if (channelElement != null)
                cpi.Channel = ParseFlagChannel(channelElement);
            channelElement = parameter.Element("Enum");
            if (channelElement != null)
                cpi.Channel = ParseEnumChannel(channelElement);
            channelElement = parameter.Element("Private");
            if (channelElement != null)
                cpi.Channel = ParsePrivateChannel(channelElement);
            return cpi;
        }

        #endregion Methods

        #region Members

        private readonly IEventAggregator eventAggregator;
        private readonly ICommunicationService communicationService;
        private readonly INetworkNodesService nodeService;
        private readonly IRenleZoService renlezoService;

        /// <summary>
        /// Shared by LoadDevice, ParseDeviceParameters and ParseLinkedParameters during one load,
        /// and replaced on every LoadXML call.
        /// </summary>
        private DeviceDescriptionItem deviceDescription;
        /// <summary>
        /// Keyed by parameter index; used only while resolving LinkEntry indexes, and replaced
        /// whenever a file has an Index_Linked_Parameters section.
        /// </summary>
        private System.Collections.Generic.Dictionary<uint, ConfigParameterItem> linkedParameters;

        #endregion Members
    }
}
