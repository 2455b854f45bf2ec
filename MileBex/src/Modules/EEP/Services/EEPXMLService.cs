/*
 * Reads an XML profile specification into a tree of RORG, FUNC and TYPE ProfileItem levels, with
 * data field, bit, scale, enum and condition items below each TYPE, and uses that tree to look up
 * profiles and to handle telegrams. LoadXML must run first: until then m_RootItem is null and
 * every GetProfile call, including those made by EventReceived, returns null. Telegrams published
 * through the event aggregator are checked for teach-in content, and the decoded RORG, FUNC, TYPE
 * and manufacturer are stored as an EEPProfile extension on the sending network node.
 * InterpretData stores one telegram's data, status and timestamp in fields, clears the HasNewValue
 * flags of a profile subtree, visits its children and then collects the flagged items into the
 * profile's item list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using MileBex.Embedded;
using MileBex.Infrastructure.Helpers;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.EEP.Services
{
    /// <summary>
    /// Service zum lesen der XML-Datei mit den EEP-Spezifikationen
    /// </summary>
    public partial class EEPXMLService : IEEPXMLService
    {
        private readonly IEventAggregator m_EventAggregator;
        private readonly ICommunicationService m_CommunicationService;
        private readonly INetworkNodesService m_NodeService;
        private readonly IRenleZoService m_renlezoService;
        /// <summary>
        /// Root of the loaded tree. It stays null until ParseRoot runs, and ParseRoot sets it
        /// before filling the tree so that references can be resolved during the same parse.
        /// </summary>
        private GenericItem m_RootItem;
        /// <summary>
        /// Source of the ident of each item created by ParseXML. The value is post-incremented, so
        /// the first item gets 0. Nothing here resets it, so idents stay distinct across repeated
        /// loads on one instance, and UpdateItemDictionary relies on that to avoid duplicates.
        /// </summary>
        private int IDCounter;
        /// <summary>
        /// Payload of the telegram passed to the latest InterpretData call.
        /// </summary>
        private byte[] data;
        private bool addValues;
        /// <summary>
        /// One-element buffer holding the status byte of the latest telegram, rewritten by each
        /// InterpretData call.
        /// </summary>
        private byte[] status = new byte[1];
        private DateTime time;
        /// <summary>
        /// Profile whose ItemSet and Items UpdateItemDictionary fills; InterpretData must set it
        /// before UpdateItemDictionary runs.
        /// </summary>
        private EEPProfile eep;

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public EEPXMLService()
        {
        }

        /// <summary>
        /// Konstruktor mit Parametern
        /// </summary>
        /// <param name="eventAggregator">EventAggregator</param>
        /// <param name="renlezoService">RenleZoService für Export-Funktionen</param>
        /// <param name="communicationService">CommunicationService</param>
        /// <param name="nodeService">NodeService</param>
        public EEPXMLService(IEventAggregator eventAggregator, IRenleZoService renlezoService, ICommunicationService communicationService, INetworkNodesService nodeService)
        {
            m_EventAggregator = eventAggregator;
            m_CommunicationService = communicationService;
            m_NodeService = nodeService;
            m_renlezoService = renlezoService;
            // UIThread makes EventReceived run on the UI thread. The final true keeps a strong
            // reference to the handler, so this service stays subscribed for as long as the event
            // exists.
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(EventReceived, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Laden der XML-Struktur für die EEP-Spezifikationen aus einer Datei
        /// </summary>
        /// <param name="xmlFile">Zu lesende XML-Datei mit vollem Pfad</param>
        /// <returns>Root-Element der geladenen Spezifikationen</returns>
        public GenericItem LoadXML(string xmlFile)
        {
            // SetLineInfo is needed for the IXmlLineInfo lookups in the error messages below;
            // without it HasLineInfo is false and -1 is reported. A missing file or malformed XML
            // makes Load throw, and that exception passes straight to the caller.
            XDocument document = XDocument.Load(xmlFile, LoadOptions.SetLineInfo);
            // If the expected root element is missing, Element returns null and ParseRoot fails on
            // its first member access.
            m_RootItem = ParseRoot(document.Element(EmbeddedStrings.ReadEmbeddedString(1392)));
            return m_RootItem;
        }

        /// <summary>
        /// Einzelnen Knoten des XML-Baums analysieren
        /// </summary>
        /// <param name="xmlElement">Aktueller Knoten</param>
        /// <returns>GenericItem des aktuellen Knotens</returns>
        private ProfileItem ParseProfileItem(XElement xmlElement)
        {
            var result = new ProfileItem();

            try
            {
                // A missing child element makes .Value throw. The catch turns that failure into an
                // XmlException that names this element.
                result.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1399)).Value.ToString();
                result.Number = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1410)).Value.ToString(), 0);
            }
            catch (Exception e)
            {
                // Only the message of the original exception is kept; it is formatted with the
                // element text and its line number, or -1 when no line info exists.
                throw new XmlException(String.Format(EmbeddedStrings.ReadEmbeddedString(1423), xmlElement, (xmlElement as IXmlLineInfo).HasLineInfo() ? (xmlElement as IXmlLineInfo).LineNumber : -1, e.Message));
            }

            return result;
        }

        /// <summary>
        /// Verweis auf ein bereits geladenes Profil auflösen
        /// </summary>
        /// <param name="xmlElement">Verweis-Element mit RORG, FUNC und TYPE</param>
        /// <returns>GenericItem des referenzierten Profils oder <c>null</c></returns>
        private GenericItem ParseLiterals(XElement xmlElement)
        {
            // Each of the three reference values gets the same embedded prefix before parsing. The
            // child element names are the ones ParseRoot uses for its three levels, so the lookup
            // works on the tree that is still being built.
            var rorg = Utility.ParseInt(EmbeddedStrings.ReadEmbeddedString(1500) + xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1505)).Value.ToString(), 0);
            var func = Utility.ParseInt(EmbeddedStrings.ReadEmbeddedString(1500) + xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1514)).Value.ToString(), 0);
            var type = Utility.ParseInt(EmbeddedStrings.ReadEmbeddedString(1500) + xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1523)).Value.ToString(), 0);
            return GetProfile(rorg, func, type);
        }

        /// <summary>
        /// Allgemeine Methode zum finden von EEPProfil-Einträgen anhand
        /// deren RORG, FUNC und TYPE.
        /// </summary>
        /// <param name="rorg">RORG-Wert</param>
        /// <param name="func">FUNC-Wert</param>
        /// <param name="type">TYPE-Wert</param>
        /// <returns>GenericItem, wenn entsprechender Eintrag vorhanden ist, sonst <c>null</c>.</returns>
        public GenericItem GetProfile(int rorg, int func, int type)
        {
            // Lookup descends one level per key. For example, GetProfile(0xa5, 2, 5) finds the
            // RORG child with Number 0xa5, then its FUNC child 2, then that child's TYPE child 5.
            if (m_RootItem == null) return null;

            // List.Find returns the first match, so with duplicate numbers the earlier entry wins.
            // The cast holds because ParseRoot fills all three levels only with ProfileItem
            // objects.
            var rorgItem = m_RootItem.Children.Find(x => ((ProfileItem)x).Number == rorg);
            if (rorgItem == null) return null;

            var funcItem = rorgItem.Children.Find(x => ((ProfileItem)x).Number == func);
            if (funcItem == null) return null;

            var typeItem = funcItem.Children.Find(x => ((ProfileItem)x).Number == type);
            return typeItem;
        }

        /// <summary>
        /// Einen Root-Knoten analysieren
        /// </summary>
        /// <param name="xmlElement">Aktuelles Root-Element</param>
        /// <returns>GenericItem des Root-Elements</returns>
        private GenericItem ParseRoot(XElement xmlElement)
        {
            // If this element is absent, xmlProfiles is null and the foreach below throws.
            var xmlProfiles = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1532));

            GenericItem root = new ProfileItem();

            // Publishing the root before the loops lets ParseLiterals, through GetProfile, see the
            // profiles already added. Without this it would search the previously loaded tree or
            // find nothing.
            m_RootItem = root;

            // Alle Root-Elemente abarbeiten
            foreach (XElement xmlRorg in xmlProfiles.Elements(EmbeddedStrings.ReadEmbeddedString(1505)))
            {
                var rorg = ParseProfileItem(xmlRorg);
                root.Children.Add(rorg);

                // Alle Funktions-Elemente abarbeiten
                foreach (XElement xmlFunc in xmlRorg.Elements(EmbeddedStrings.ReadEmbeddedString(1514)))
                {
                    var func = ParseProfileItem(xmlFunc);
                    rorg.Children.Add(func);

                    // Alle Type-Elemente abarbeiten
                    foreach (XElement xmlType in xmlFunc.Elements(EmbeddedStrings.ReadEmbeddedString(1523)))
                    {
                        var type = ParseProfileItem(xmlType);
                        func.Children.Add(type);

                        // Verweis auf ein anderes Profil auflösen
                        var refNode = xmlType.Element(EmbeddedStrings.ReadEmbeddedString(1547));
                        // A TYPE with a reference takes the children of the referenced TYPE and
                        // ignores its own child elements.
                        if (refNode != null)
                        {
                            // literal is null when the referenced profile is not found yet; the type
                            // then gets no children. The referenced children are shared, not copied.
                            var literal = ParseLiterals(refNode);
                            // Unterelemente gleich anhängen
                            if (literal != null)
                                foreach (GenericItem subItem in literal.Children) type.Children.Add(subItem);
                            // Skips the local condition parsing below for a referencing TYPE.
                            continue;
                        }

                        // At TYPE level only children with this name are parsed. ParseXML sends
                        // this name to ParseCondition, so each entry becomes a ConditionItem and
                        // is never null.
                        foreach (XElement xmlChild in xmlType.Elements(EmbeddedStrings.ReadEmbeddedString(1554)))
                        {
                            try
                            {
                                var xmlChildItem = ParseXML(xmlChild);
                                type.Children.Add(xmlChildItem);
                            }
                            catch(Exception e)
                            {
                                // Failures at deeper levels arrive here as well, including
                                // XmlExceptions already produced for nested elements, so their
                                // text ends up inside this message.
                                throw new XmlException(String.Format(EmbeddedStrings.ReadEmbeddedString(1563), xmlChild, (xmlChild as IXmlLineInfo).HasLineInfo() ? (xmlChild as IXmlLineInfo).LineNumber : -1, e.Message));
                            }
                        }
                    }
                }
            }
            return root;
        }

        /// <summary>
        /// Einzelnen Knoten eines Profiels analysieren
        /// </summary>
        /// <param name="xmlElement">Aktuelles Element, welches analysiert werden soll</param>
        /// <returns>GenericItem für das aktuelle Element</returns>
        private GenericItem ParseXML(XElement xmlElement)
        {
            // Dispatches on the element name. Null returns come only from the explicit skip paths;
            // every other name, known or unknown, yields an item that gets a fresh ident below.
            GenericItem result = null;
            var elementName = xmlElement.Name.ToString();

            if (elementName == EmbeddedStrings.ReadEmbeddedString(1648))
            {
                // A child named by embedded string 1734 marks the whole field as skipped.
                // ParseEnums and ParseCondition drop such null results.
                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1734)) != null) return null;

                GenericItem item;
                // A field with an enum list becomes the EnumItem built by the recursive call,
                // which already has its own ident. Otherwise it becomes a plain integer
                // NumericItem that is not marked as status, so UpdateItemDictionary can collect
                // it.
                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1701)) != null)
                {
                    item = ParseXML(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1701)));
                }
                else
                {
                    var numericItem = new NumericItem();
                    numericItem.type = NumericTypeEnum.Int;
                    numericItem.IsStatus = false;
                    item = numericItem;
                }

                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1751)) != null)
                {
                    item.offset = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1751)).Value.ToString(), 0);
                }

                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1766)) != null)
                {
                    item.size = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1766)).Value.ToString(), 0);
                    // Only numeric fields get these defaults. An enum-backed field gets its scale
                    // at the early return below.
                    if (item is NumericItem)
                    {
                        item.scaleMin = 0;
                        // The default scale and range is 0..2^size - 1, as in the enum case and
                        // ParseBIT. For example, size 8 gives 255.
                        item.scaleMax = (long)Math.Pow(2, item.size) - 1;
                        ((NumericItem)item).rangeMin = 0;
                        ((NumericItem)item).rangeMax = (long)Math.Pow(2, item.size) - 1;
                    }
                }

                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)) != null)
                {
                    item.value = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)).Value.ToString(), 0);
                }

                // The name from element 1792 can be replaced by the one from element 1399 near the
                // end of this method, but only for fields that reach that point.
                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1792)) != null)
                {
                    item.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1792)).Value.ToString().Trim();
                }

                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1801)) != null)
                {
                    ((NumericItem)item).Units = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1801)).Value.ToString();
                }

                // Enum-backed fields leave here with scale 0..2^size-1, for example size 3 gives
                // 0..7. This skips the scale and range parsing and the common tail, so the ident,
                // format, id and name steps at the end do not run for them.
                if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1701)) != null)
                {
                    item.scaleMin = 0;
                    item.scaleMax = Math.Pow(2, item.size) - 1;
                    return item;
                }

                // A scale child is only used if it has sub-elements. When the min element exists,
                // the max element is also expected; a missing max makes .Value throw, and
                // ParseRoot wraps that error. Without min, the range 0..2^size-1 is used.
                var scaleElement = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1690));
                if (scaleElement != null && scaleElement.HasElements)
                {
                    if (scaleElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)) != null)
                    {
                        item.scaleMin = Utility.ParseDouble(scaleElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)).Value.ToString(), 0);
                        item.scaleMax = Utility.ParseDouble(scaleElement.Element(EmbeddedStrings.ReadEmbeddedString(1817)).Value.ToString(), 0);
                    }
                    else
                    {
                        item.scaleMin = 0;
                        item.scaleMax = (long)Math.Pow(2, item.size) - 1;
                    }
                }

                // Range works like scale but is parsed as long into the NumericItem bounds. For
                // example, a range element without min and with size 4 gives 0..15.
                var rangeElement = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1824));
                if (rangeElement != null && rangeElement.HasElements)
                {
                    if (rangeElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)) != null)
                    {
                        ((NumericItem)item).rangeMin = Utility.ParseLong(rangeElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)).Value.ToString(), 0);
                        ((NumericItem)item).rangeMax = Utility.ParseLong(rangeElement.Element(EmbeddedStrings.ReadEmbeddedString(1817)).Value.ToString(), 0);
                    }
                    else
                    {
                        ((NumericItem)item).rangeMin = 0;
                        ((NumericItem)item).rangeMax = (long)Math.Pow(2, item.size) - 1;
                    }
                }

                result = item;
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1667))
            {
                // ParseBIT returns null when the bit is marked as skipped, and that null is passed
                // on unchanged.
                result = this.ParseBIT(xmlElement);
                if (result == null) return null;
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1690))
            {
                result = ParseScale(xmlElement);
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1701))
            {
                result = ParseEnums(xmlElement);
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1710))
            {
                result = ParseEnum(xmlElement);
                if (result == null) return null;
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1554))
            {
                result = ParseCondition(xmlElement);
            }
            else if (elementName == EmbeddedStrings.ReadEmbeddedString(1719))
            {
                // A default element only becomes a default EnumValueItem when its parent is an
                // enum list; anywhere else result stays null and becomes a plain GenericItem
                // below.
                if (xmlElement.Parent.Name == EmbeddedStrings.ReadEmbeddedString(1701))
                {
                    var value = new EnumValueItem();
                    value.isDefault = true;
                    value.Name = xmlElement.Value.ToString().Trim();
                    result = value;
                }
            }

            // Unknown element names also end up here, so callers get an item rather than null for
            // them.
            if (result == null)
            {
                result = new GenericItem();
            }

            // Every item that reaches this point gets the next counter value, for example 0, 1, 2
            // in parse order.
            result.ident = IDCounter++;
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1928)) != null)
            {
                result.stringFormat = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1928)).Value.ToString();
            }

            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1953)) != null)
            {
                result.id = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1953)).Value.ToString();
            }
            // Namen aus dem Unterelement übernehmen, falls vorhanden
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1399)) != null)
            {
                result.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1399)).Value.ToString().Trim();
            }

            return result;
        }

        /// <summary>
        /// BIT-Element (innerhalb Datafield) parsen
        /// </summary>
        /// <param name="xmlElement">BIT-Element</param>
        /// <returns>GenericItem für BIT-Element</returns>
        private GenericItem ParseBIT(XElement xmlElement)
        {
            // Bit items are always marked as status, so UpdateItemDictionary skips them and never
            // adds them to the profile's Items.
            var item = new NumericItem();
            item.type = NumericTypeEnum.Int;
            item.IsStatus = true;

            // Same skip marker as for data fields: a null result drops the bit.
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1734)) != null) return null;
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1751)) != null)
            {
                item.offset = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1751)).Value.ToString(), 0);
            }
            else
            {
                item.IsStatus = true;
            }

            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1766)) != null)
            {
                item.size = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1766)).Value.ToString(), 0);
            }
            else
            {
                item.IsStatus = true;
            }

            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)) != null)
            {
                item.value = Utility.ParseInt(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)).Value.ToString(), 0);
            }

            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1792)) != null)
            {
                item.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1792)).Value.ToString().Trim();
            }

            // Range and scale cover every value the bit width allows; for example size 1 gives
            // 0..1 and size 3 gives 0..7.
            item.rangeMin = 0;
            item.rangeMax = (int)Math.Pow(2, item.size) - 1;
            item.scaleMin = 0;
            item.scaleMax = (int)Math.Pow(2, item.size) - 1;

            return item;
        }

        /// <summary>
        /// Skalierungs-Element parsen
        /// </summary>
        /// <param name="xmlElement">Skalierungs-Element</param>
        /// <returns>ScaleItem für die Skalierung</returns>
        private GenericItem ParseScale(XElement xmlElement)
        {
            // Multiplier and offset are read only if present; otherwise they keep the ScaleItem
            // defaults.
            var item = new ScaleItem();

            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1835)) != null)
            {
                item.multiplier = Utility.ParseDouble(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1835)).Value.ToString(), 0);
            }
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1856)) != null)
            {
                item.offset = Utility.ParseDouble(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1856)).Value.ToString(), 0);
            }
            return item;
        }

        /// <summary>
        /// ENUMS-Element parsen
        /// </summary>
        /// <param name="xmlElement">ENUMS-Element</param>
        /// <returns>GenericItem für ENUMS</returns>
        private GenericItem ParseEnums(XElement xmlElement)
        {
            var item = new EnumItem();
            // Only children with the enum-value name are visited. ParseEnum returns null for an
            // empty value, and such entries are left out of the list.
            foreach (XElement child in xmlElement.Elements(EmbeddedStrings.ReadEmbeddedString(1710)))
            {
                var u = ParseXML(child);
                if (u != null) item.Children.Add(u);
            }
            return item;
        }

        /// <summary>
        /// ENUM-Element parsen
        /// </summary>
        /// <param name="xmlElement">ENUM-Element</param>
        /// <returns>GenericItem für ENUM</returns>
        private GenericItem ParseEnum(XElement xmlElement)
        {
            var item = new EnumValueItem();
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)) != null)
            {
                var str = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1781)).Value.ToString();
                // An empty value string drops the whole enum entry.
                if (str == "") return null;
                // Digits written as X are wildcards and count as 0 in the value. For example,
                // digits 0X1 give value digits 001.
                item.value = Utility.ParseLong(str.Replace('X', '0'), 0);
                if (str.StartsWith(EmbeddedStrings.ReadEmbeddedString(1869)))
                {
                    // In the mask every 0 digit becomes 1, every X becomes 0 and 1 stays 1. The
                    // digits 0X1 therefore give mask digits 101, which clears the bit positions
                    // held by X.
                    item.mask = ((uint)Utility.ParseLong(str.Replace('0', '1').Replace('X', '0').Replace(EmbeddedStrings.ReadEmbeddedString(1874), EmbeddedStrings.ReadEmbeddedString(1869)), 0));
                }
                else
                {
                    // Values without the prefix get a mask with all 32 bits set.
                    item.mask = 0xffffffff;
                }
            }
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)) != null)
            {
                // Min and max are read as a pair: a min without a max makes .Value throw.
                item.min = Utility.ParseLong(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1810)).Value.ToString(), 0);
                item.max = Utility.ParseLong(xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1817)).Value.ToString(), 0);
            }
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1879)) != null)
            {
                var subElement = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1879)).Element(EmbeddedStrings.ReadEmbeddedString(1902));
                // Value joins the text of all descendants, so the nested element is emptied first
                // to keep its text out of the name. This changes the loaded XML tree.
                if (subElement != null) subElement.RemoveNodes();
                item.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1879)).Value.ToString();
            }
            return item;
        }

        /// <summary>
        /// CONDITION-Element parsen
        /// </summary>
        /// <param name="xmlElement">CONDITION-Element</param>
        /// <returns>GenericItem für CONDITION</returns>
        private GenericItem ParseCondition(XElement xmlElement)
        {
            // When no name element exists, the condition gets the condition element name as its
            // name.
            var item = new ConditionItem();
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1399)) != null)
            {
                item.Name = xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1399)).Value.ToString().Trim();
            }
            else
            {
                item.Name = EmbeddedStrings.ReadEmbeddedString(1554);
            }
            if (xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1909)) != null)
            {
                // Every child of the conditions element is parsed into Conditions, whatever its
                // name; null results are dropped.
                foreach (XElement child in xmlElement.Element(EmbeddedStrings.ReadEmbeddedString(1909)).Elements())
                {
                    var c = ParseXML(child);
                    if (c != null) item.Conditions.Add(c);
                }
            }
            foreach (XElement child in xmlElement.Elements())
            {
                // Only direct children that are data fields or bits become Children; all other
                // direct children are ignored here.
                if ((child.Name != EmbeddedStrings.ReadEmbeddedString(1648)) && (child.Name != EmbeddedStrings.ReadEmbeddedString(1667))) continue;
                var u = ParseXML(child);
                if (u != null) item.Children.Add(u);
            }
            return item;
        }

        /// <summary>
        /// Interpretiert ein Telegramm, und aktualisiert die aktuell hinterlegten Werte der Profile-Items
        /// grundlage ist immer das selbe EEP-Tree-Element in der EEP-Datei,
        /// die für jedes Node eingelesen werden
        /// </summary>
        /// <param name="profile">EEP</param>
        /// <param name="type">EEP-Profil-XML-Item</param>
        /// <param name="t">Telegramm</param>
        /// <param name="addValues">Sollen die Werte jedesmal neu in den Itemzeiten hinzugefügt werden?</param>
        public void InterpretData(EEPProfile profile, GenericItem type, Telegram t, bool addValues)
        {
            // Telegrams whose choice differs from the profile's RORG are ignored, except choice
            // 0x32, which is always accepted.
            if ((t.Choice != profile.RORG) && (t.Choice != 0x32)) return;

            var item = type;
            // These fields hold the state of the latest call and are overwritten each time.
            eep = profile;
            data = t.Data;
            this.status[0] = t.Status;
            this.addValues = addValues;
            this.time = t.Timestamp;

            // The flags of the whole subtree are cleared before decoding, so only items set by
            // this telegram count as new. Learn telegrams return right after this with every flag
            // false.
            this.InitProfileTree(item);

            if (t.Is4BSLearnTelegram() || t.Is1BSLearnTelegram()) return;

            // Value für die Kind-Elemente setzen.
            foreach (var child in item.Children)
            {
                this.InterpretData(child);
            }
            // Runs after all children are decoded so that the flags set for this telegram are the
            // ones collected.
            this.UpdateItemDictionary(item);
        }

        /// <summary>
        /// Initialisiert vor dem aktualisieren eines EEP-Trees den Wert für HasNewValue auf false
        /// </summary>
        /// <param name="item">EEP-Profil-Item</param>
        public void InitProfileTree(GenericItem item)
        {
            // Recurses over the whole subtree. Children shared through profile references are
            // reset from every TYPE that holds them.
            item.HasNewValue = false;
            foreach (var child in item.Children)
            {
                this.InitProfileTree(child);
            }
        }

        /// <summary>
        /// Status-Field Dictionary aktualisieren
        /// </summary>
        /// <param name="item">EEP-Profil-Item</param>
        public void UpdateItemDictionary(GenericItem item)
        {
            // Status items from ParseBIT are excluded together with everything below them.
            if ((item as NumericItem) != null && ((NumericItem)item).IsStatus == true) return;

            // A flagged item is added once per ident: ItemSet blocks repeats from later telegrams,
            // so Items keeps the order in which items were first seen. Children of a flagged item
            // are not searched.
            if (item.HasNewValue)
            {
                if (!eep.ItemSet.Contains(item.ident))
                {
                    eep.ItemSet.Add(item.ident);
                    eep.Items.Add(item);
                }
                return;
            }

            // Only unflagged items are searched deeper for flagged descendants.
            foreach (var child in item.Children)
            {
                this.UpdateItemDictionary(child);
            }
        }

        /// <summary>
        /// EventAggregator-EventHandler, der empfangene Telegramme verarbeitet, Node sucht, entsprechenden
        /// Profileintrag sucht und die Teach-In-Informationen am Node hinterlegt.
        /// </summary>
        /// <param name="dolphinEvent"></param>
        private void EventReceived(DolphinEvent dolphinEvent)
        {
            // check if it's a radiotelegram
            var telegram = dolphinEvent as Telegram;

            // Events that are not telegrams are ignored.
            if (telegram == null) return;

            NetworkNode node = this.m_NodeService.GetNetworkNode(telegram.ID);

            // Telegrams from senders without a known node are dropped before any decoding.
            if (node == null) return;

            if (telegram.Is4BSLearnTelegram() || telegram.Is1BSLearnTelegram())
            {
                int r, f, t, m;
                if (telegram.Is4BSLearnTelegram())
                {
                    // FUNC is the upper 6 bits of Data[0], TYPE joins the low 2 bits of Data[0]
                    // with the upper 5 bits of Data[1], and the manufacturer is the low 3 bits of
                    // Data[1] followed by Data[2]. For example, Data 08 28 0B gives FUNC 2, TYPE 5
                    // and manufacturer 11.
                    r = 0xa5;
                    f = telegram.Data[0] >> 2;
                    t = ((telegram.Data[0] & 3) << 5) | (telegram.Data[1] >> 3);
                    m = ((telegram.Data[1] & 0x7) << 8) | telegram.Data[2];
                }
                else
                {
                    // Learn telegrams of this kind carry no profile numbers, so fixed FUNC 0 and
                    // TYPE 1 are used, with all 11 manufacturer bits set (0x7ff).
                    r = 0xd5;
                    f = 0;
                    t = 1;
                    m = 0x7ff;
                }

                // The lookup can return null; the numbers are stored anyway, and the missing
                // profile is marked in the info text.
                var item = GetProfile(r, f, t);
                var eep = node.GetExtension<EEPProfile>();
                // An existing extension is reused so its other members are kept; a new one is
                // created only when the node has none.
                if (eep == null) eep = new EEPProfile();
                eep.Profile = item;
                eep.RORG = r;
                eep.Func = f;
                eep.Type = t;
                eep.Manufacturer = m;

                var manufacturer = m_renlezoService.GetManufacturer(m);
                var xmlname = string.Empty;
                // The text from embedded string 613 fills the last format slot only when no
                // profile was found; otherwise that slot is empty.
                if (item == null)
                {
                    xmlname = EmbeddedStrings.ReadEmbeddedString(613);
                }
                // Format arguments in order: the formatted timestamp, RORG, FUNC, TYPE,
                // manufacturer name, manufacturer number and the missing-profile marker.
                eep.LearnTelegramInfo = string.Format(EmbeddedStrings.ReadEmbeddedString(812),
                    telegram.Timestamp.ToString(EmbeddedStrings.ReadEmbeddedString(970)), r, f, t, manufacturer, m, xmlname);
                node.SetExtension<EEPProfile>(eep);
            }

            // Every telegram from a known node reaches this point, learn telegrams included. Only
            // choice 0xd4 with exactly 7 data bytes goes on.
            if (telegram.Choice != 0xd4 || telegram.DataLength != 7) return;
            // The low 4 bits of Data[0] must be zero, or the telegram is ignored.
            if ((telegram.Data[0] & 0x0F) != 0) return;

            // Profile numbers come from the end of the payload, read backwards: Data[6] gives
            // RORG, Data[5] FUNC and Data[4] TYPE.
            var r1 = telegram.Data[6];
            var f1 = telegram.Data[5];
            var t1 = telegram.Data[4];
            // Manufacturer is the low 3 bits of Data[3] followed by Data[2]; for example,
            // Data[3]=0x05 and Data[2]=0x0B give 0x50B, which is 1291.
            var m1 = ((telegram.Data[3] & 0x7) << 8) | telegram.Data[2];
            var b1 = telegram.Data[1];

            // Bits 7 and 6 of Data[0] each choose between two texts. For example, Data[0]=0xA0 has
            // bit 7 set and bit 6 clear.
            var s1 = (telegram.Data[0] & 0x80) == 0 ? EmbeddedStrings.ReadEmbeddedString(2025) : EmbeddedStrings.ReadEmbeddedString(1998);
            var s2 = EmbeddedStrings.ReadEmbeddedString(2054) + ((telegram.Data[0] & 0x40) == 0 ? EmbeddedStrings.ReadEmbeddedString(2073) : EmbeddedStrings.ReadEmbeddedString(2090));
            var s3 = string.Empty;
            // Bits 5 and 4 give a value from 0 to 3, and all four cases are handled, so default is
            // never taken. For example, Data[0]=0xA0 gives 2.
            switch ((telegram.Data[0] >> 4) & 0x3)
            {
                default:
                    break;
                case 0:
                    s3 = EmbeddedStrings.ReadEmbeddedString(2115);
                    break;
                case 1:
                    s3 = EmbeddedStrings.ReadEmbeddedString(2148);
                    break;
                case 2:
                    s3 = EmbeddedStrings.ReadEmbeddedString(2183);
                    break;
                case 3:
                    s3 = EmbeddedStrings.ReadEmbeddedString(2242);
                    break;
            }

            // 0xff selects a fixed text; any other byte is shown as its decimal number.
            var s4 = b1 == 0xff ? EmbeddedStrings.ReadEmbeddedString(2372) : b1.ToString();

            // The extra texts are joined in the order bits 5-4, bit 7, bit 6, then the Data[1]
            // text.
            var v = string.Format(EmbeddedStrings.ReadEmbeddedString(2265),
                s3, s1, s2, s4);

            // The bytes widen to int for the lookup, which again may return null.
            var item2 = GetProfile(r1, f1, t1);
            var eep2 = node.GetExtension<EEPProfile>();
            if (eep2 == null) eep2 = new EEPProfile();
            eep2.Profile = item2;
            eep2.RORG = r1;
            eep2.Func = f1;
            eep2.Type = t1;
            eep2.Manufacturer = m1;
            var manufacturer2 = m_renlezoService.GetManufacturer(m1);
            var xmlname2 = string.Empty;
            if (item2 == null)
            {
                xmlname2 = EmbeddedStrings.ReadEmbeddedString(613);
            }
            // This overwrites the LearnTelegramInfo set by the teach-in branch above, and the
            // extra text from v is appended.
            eep2.LearnTelegramInfo = string.Format(EmbeddedStrings.ReadEmbeddedString(812),
                telegram.Timestamp.ToString(EmbeddedStrings.ReadEmbeddedString(970)), r1, f1, t1, manufacturer2, m1, xmlname2) + v;
            // Storing the extension replaces whatever profile information the node held before.
            node.SetExtension<EEPProfile>(eep2);
        }
    }
}
