/*
 * Holds the remote commissioning state that is attached to a network node. Its data includes the
 * inbound and outbound link tables, the device description loaded from XML, and a cache of linked
 * parameters kept per table index. When a table index is selected, the code reads the EEP stored
 * at that row. It then gets the parameter list for that EEP, either from the cache or from the
 * description, and publishes it through LinkedIn or LinkedOut. Every public setter raises a
 * property change so the view can refresh. GetRecomInfo attaches a RecomInfo to a node the first
 * time one is asked for. Selections only return parameters after DeviceDescription has been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileBex.Modules.Kernel.Protocol;
using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Network;
using System.Windows.Media;
using System.ComponentModel;
using MileBex.Modules.RemoteCommissioning.Services;

namespace MileBex.Modules.RemoteCommissioning.Models
{
    /// <summary>
    /// Pairs an EEP with its own collection of parameters. That collection is filled with the
    /// result of Copy() on each item, not with the items of the list passed in.
    /// </summary>
    public class LinkedEntry
    {
        /// <summary>
        /// Get*LinkedEntry compares against this EEP to decide whether the cached list still fits
        /// the table row at the same index.
        /// </summary>
        public EEPType eep;
        public ObservableCollection<ConfigParameterItem> linkedParameters;
        public LinkedEntry(EEPType eep, List<ConfigParameterItem> parms)
        {
            this.eep = eep;
            linkedParameters = new ObservableCollection<ConfigParameterItem>();
            foreach (ConfigParameterItem configParam in parms)
            {
                linkedParameters.Add(configParam.Copy());
            }
        }
    }

    [Serializable()]
    public class RecomInfo : NodeExtensionBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Caches linked parameter lists by link table index, one dictionary per direction. A
        /// cached entry is reused only while the EEP at its index is unchanged. Otherwise a new
        /// LinkedEntry for the new EEP overwrites it.
        /// </summary>
        private Dictionary<uint , LinkedEntry> inLinkedParamaters = new Dictionary<uint, LinkedEntry>();
        private Dictionary<uint , LinkedEntry> outLinkedParamaters = new Dictionary<uint, LinkedEntry>();
        private uint _outboundCurrentSize;
        private uint _inboundCurrentSize;
        private DeviceDescriptionItem _deviceDescription;
        private uint _productReference;
        private uint _manufacturerId;
        private string _inboundSupported;
        private string _outboundSupported;
        private string _remoteTeachInboundSupported;
        private string _remoteTeachOutboundSupported;
        private uint _outboundTeachinChannel;
        private uint _inboundTeachinChannel;
        private int _deviceLearnMode;
        private uint _remoteDevConfigStartIndex;
        private uint _remoteDevConfigEndIndex;
        private uint _remoteDevConfigLength;
        private bool _isEnabled;

        private ObservableCollection<LTDetails> _ltListIn = new ObservableCollection<LTDetails>();
        private ObservableCollection<LTDetails> _ltListOut = new ObservableCollection<LTDetails>();
        private bool _xmlIsLoaded;

        private int _selectedIndexOut;
        private LTDetails _selectedOut;

        private int _selectedIndexIn;
        private LTDetails _selectedIn;

        /// <summary>
        /// A selection change replaces only LinkedParameters on these instances. The instances
        /// themselves are created once here, so they are never null until a caller sets a new one.
        /// </summary>
        private LinkedInstance _linkedIn = new LinkedInstance();
        private LinkedInstance _linkedOut = new LinkedInstance();

        private RecomStatus _status;

        /// <summary>
        /// Sets the extension's Name to ReCom. FunctionList starts as an empty list rather than
        /// null.
        /// </summary>
        public RecomInfo()
        {
            Name = "ReCom";
            FunctionList = new List<UInt32>();
        }

        public override System.Windows.Media.Brush ColorBrush
        {
            get
            {
                return Brushes.Orange;
            }
        }

        /// <summary>
        /// An index past the end of the outbound table, or -1 for no selection, yields an EEP of
        /// 0,0,0 rather than throwing, so the lookup that follows finds a match only if the
        /// description lists that EEP.
        /// </summary>
        private EEPType getOutEEP(int RemoteLinkTableIndex)
        {
            if (RemoteLinkTableIndex < 0 || LtListOut.Count <= RemoteLinkTableIndex)
            {
                return new EEPType(0,0,0);
            }
            return LtListOut[RemoteLinkTableIndex].RcEep;
        }

        /// <summary>
        /// Same bound rule as the outbound case: an index past the inbound table, or -1, gives EEP
        /// 0,0,0.
        /// </summary>
        private EEPType getInEEP(int RemoteLinkTableIndex)
        {
            if (RemoteLinkTableIndex < 0 || LtListIn.Count <= RemoteLinkTableIndex)
            {
                return new EEPType(0,0,0);
            }
            return LtListIn[RemoteLinkTableIndex].RcEep;
        }

        /// <summary>
        /// Gets the inbound parameter list for a table row in three steps. With no description it
        /// returns null. If the cache entry at that index has the same EEP, that list is returned.
        /// Otherwise the code scans LinkedParametersIncoming for the first key equal to the EEP. It
        /// stores a new LinkedEntry under the index and returns that entry's list. Example: index 2
        /// cached with EEP A, and the row now holds EEP B. The cache misses, the code finds B and
        /// overwrites key 2, so the list built for A is dropped. If no key matches, the result is
        /// null and the cache is left unchanged.
        /// </summary>
        public ObservableCollection<ConfigParameterItem> GetInLinkedEntry(uint index, EEPType eep)
        {
            ObservableCollection<ConfigParameterItem> parameters = null;

            if (DeviceDescription == null)
            {
                return null;
            }

            if (inLinkedParamaters.ContainsKey(index) && inLinkedParamaters[index].eep.Equals(eep))
            {
                parameters = inLinkedParamaters[index].linkedParameters;
            }

            if (parameters == null)
            {
                foreach (var row in DeviceDescription.LinkedParametersIncoming)
                {
                    if (row.Key.Equals(eep))
                    {
                        inLinkedParamaters[index] = new LinkedEntry(eep, row.Value);
                        parameters = inLinkedParamaters[index].linkedParameters;
                        break;
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Mirrors GetInLinkedEntry for the outbound table. It uses outLinkedParamaters and the
        /// description's LinkedParametersOutgoing.
        /// </summary>
        public ObservableCollection<ConfigParameterItem> GetOutLinkedEntry(uint index, EEPType eep)
        {
            ObservableCollection<ConfigParameterItem> parameters = null;

            if (DeviceDescription == null)
            {
                return null;
            }

            if (outLinkedParamaters.ContainsKey(index) && outLinkedParamaters[index].eep.Equals(eep))
            {
                parameters = outLinkedParamaters[index].linkedParameters;
            }

            if (parameters == null)
            {
                foreach (var row in DeviceDescription.LinkedParametersOutgoing)
                {
                    if (row.Key.Equals(eep))
                    {
                        outLinkedParamaters[index] = new LinkedEntry(eep, row.Value);
                        parameters = outLinkedParamaters[index].linkedParameters;
                        break;
                    }
                }
            }
            return parameters;
        }

        public List<UInt32> FunctionList { get; set; }

        /// <summary>
        /// _outboundCurrentSize The current number of ".outbound" entries that has been writen in the LinkTable 
        /// </summary>
        public uint OutboundCurrentSize
        {
            get { return _outboundCurrentSize; }
            set
            {
                _outboundCurrentSize = value;
                OnPropertyChanged("OutboundCurrentSize");
            }
        }
        /// <summary>
        /// _inboundCurrentSize The current number of ".inbound" entries that has been writen in the LinkTable 
        /// </summary>
        public uint InboundCurrentSize
        {
            get { return _inboundCurrentSize; }
            set { _inboundCurrentSize = value; OnPropertyChanged("InboundCurrentSize"); }
        }

        /// <summary>
        /// Setting a new description does not clear either cache. An index whose EEP is unchanged
        /// therefore keeps returning the list built from the earlier description.
        /// </summary>
        public DeviceDescriptionItem DeviceDescription
        {
            get
            {
                return _deviceDescription; 
            }
            set
            {
                _deviceDescription = value; OnPropertyChanged("DeviceDescription");
            }
        }
        
        public ObservableCollection<LTDetails> LtListIn
        {
            get { return _ltListIn; }
            set { _ltListIn = value; OnPropertyChanged("LtListIn"); }
        }

        public ObservableCollection<LTDetails> LtListOut
        {
            get { return _ltListOut; }
            set { _ltListOut = value; OnPropertyChanged("LtListOut"); }
        }

        public uint ProductReference
        {
            get { return _productReference; }
            set { _productReference = value; OnPropertyChanged("ProductReference"); }
        }

        public uint ManufacturerId
        {
            get { return _manufacturerId; }
            set { _manufacturerId = value; OnPropertyChanged("ManufacturerId"); }
        }

        public string InboundSupported
        {
            get { return _inboundSupported; }
            set { _inboundSupported = value; OnPropertyChanged("InboundSupported"); }
        }

        public string OutboundSupported
        {
            get { return _outboundSupported; }
            set { _outboundSupported = value; OnPropertyChanged("OutboundSupported"); }
        }

        public string RemoteTeachInboundSupported
        {
            get { return _remoteTeachInboundSupported; }
            set { _remoteTeachInboundSupported = value; OnPropertyChanged("RemoteTeachInboundSupported"); }
        }

        public string RemoteTeachOutboundSupported
        {
            get { return _remoteTeachOutboundSupported; }
            set { _remoteTeachOutboundSupported = value; OnPropertyChanged("RemoteTeachOutboundSupported"); }
        }

        /// <summary>
        /// Setting this value also refreshes LinkedOut.LinkedParameters for the new row. A null
        /// result clears it when there is no description, no matching EEP, or the index is out of
        /// range.
        /// </summary>
        public int SelectedIndexOut
        {
            get 
            { 
                return _selectedIndexOut; 
            }
            set 
            { 
                _selectedIndexOut = value; 
                // A -1 (no selection) cast to uint becomes 4294967295 in C#'s default unchecked
                // context. getOutEEP turns -1 into EEP 0,0,0, so a list is only found if the
                // description lists that EEP.
                LinkedOut.LinkedParameters = GetOutLinkedEntry((uint)value, getOutEEP(value)); 
                OnPropertyChanged("SelectedIndexOut"); 
            }
        }

        public LTDetails SelectedOut
        {
            get { return _selectedOut; }
            set { _selectedOut = value; OnPropertyChanged("SelectedOut"); }
        }

        /// <summary>
        /// Same as SelectedIndexOut, but for the inbound table, the inbound cache and LinkedIn.
        /// </summary>
        public int SelectedIndexIn
        {
            get { return _selectedIndexIn; }
            set
            {
                _selectedIndexIn = value;
                // The parameters are assigned before SelectedIndexIn is raised, so a handler of
                // that notification already sees the new LinkedIn.LinkedParameters.
                LinkedIn.LinkedParameters = GetInLinkedEntry((uint)value, getInEEP(value));
                OnPropertyChanged("SelectedIndexIn"); 
            }
        }

        public LTDetails SelectedIn
        {
            get { return _selectedIn; }
            set { _selectedIn = value; OnPropertyChanged("SelectedIn"); }
        }
        
        public uint OutboundTeachinChannel
        {
            get { return _outboundTeachinChannel; }
            set { _outboundTeachinChannel = value; OnPropertyChanged("OutboundTeachinChannel"); }
        }
        
        public uint InboundTeachinChannel
        {
            get { return _inboundTeachinChannel; }
            set { _inboundTeachinChannel = value; OnPropertyChanged("InboundTeachinChannel"); }
        }
        
        public int DeviceLearnMode
        {
            get { return _deviceLearnMode; }
            set { _deviceLearnMode = value; OnPropertyChanged("DeviceLearnMode"); }
        }

        /// <summary>
        /// Swapping the whole LinkedInstance raises LinkedIn. A later selection then writes into
        /// the new instance, not the old one.
        /// </summary>
        public LinkedInstance LinkedIn
        {
            get { return _linkedIn; }
            set { _linkedIn = value; OnPropertyChanged("LinkedIn"); }
        }

        public LinkedInstance LinkedOut
        {
            get { return _linkedOut; }
            set { _linkedOut = value; OnPropertyChanged("LinkedOut"); }
        }

        public uint RemoteDevConfigStartIndex
        {
	        get { return _remoteDevConfigStartIndex;}
	        set { _remoteDevConfigStartIndex = value;OnPropertyChanged("RemoteDevConfigStartIndex");}
        }
        
        public uint RemoteDevConfigEndIndex
        {
	        get { return _remoteDevConfigEndIndex;}
	        set { _remoteDevConfigEndIndex = value;OnPropertyChanged("RemoteDevConfigEndIndex");}
        }
        
        public uint RemoteDevConfigLength
        {
	        get { return _remoteDevConfigLength;}
	        set { _remoteDevConfigLength = value;OnPropertyChanged("RemoteDevConfigLength");}
        }
        public bool IsEnabled
        {
        	get { return _isEnabled; }
        	set { _isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        public bool XMLIsLoaded
        {
            get { return _xmlIsLoaded; }
            set { _xmlIsLoaded = value; OnPropertyChanged("XMLIsLoaded"); }
        }
        public RecomStatus Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
    }
    
    /// <summary>
    /// Returns the node's RecomInfo. If GetExtension finds none, it creates one and attaches it
    /// with SetExtension. A null node gives null and creates nothing.
    /// </summary>
    public static class RecomInfoExtension
    {
        /// <summary>
        /// Gets the recom info.
        /// </summary>
        public static RecomInfo GetRecomInfo(this NetworkNode node)
        {
            if (node != null)
            {
                RecomInfo info = node.GetExtension<RecomInfo>();
                if (info == null)
                {
                    info = new RecomInfo();
                    node.SetExtension(info);
                }
                return info;
            }
            else
                return null;
        }
    }
}
