/*
 * View model for the remote commissioning screen. It keeps SelectedNode and SelectedRecomInfo in
 * step with node selection events. It parses incoming remote management messages into the
 * RecomInfo of whichever node sent them. LoadXML reads a device description file into the selected
 * node's RecomInfo. The ReCom command passes the current RecomInfo and node ID to RecomSend,
 * together with the remote management service. Both event handlers run on the UI thread, so they
 * never overlap with command handlers on the same thread.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Composite.Presentation.Regions;
using Microsoft.Practices.Composite.Regions;
using MileBex.Infrastructure;
using MileBex.Infrastructure.ViewModel;
using MileBex.Modules.Kernel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using MileBex.Modules.RemoteCommissioning.Models;
using MileBex.Modules.RemoteCommissioning.Services;
using System.Windows;
using Microsoft.Win32;
using System.Xml;
using System;

namespace MileBex.Modules.RemoteCommissioning.RemoteCommissioner
{
    public class RemoteCommissionerPresentationModel : BaseViewModel, IRemoteCommissionerPresentationModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly INetworkNodesService nodeService;
        private readonly IRemoteManagementService remanService;
        private readonly RecomService recomService;
        private readonly IRecomXMLService recomXMLService;
        private string _deviceDesciptionText;

        private NetworkNode _selectedNode;
        private RecomInfo _recomInfo;
        private RecomSend sendRecom;

        #region Media binding dictionary

        /// <summary>
        /// Label and value pairs used by the view to offer learn mode and link direction choices.
        /// The values are the RecomLearnMode and RecomDirection codes cast to int.
        /// </summary>
        public List<ItemValue> DeviceLRNMode { get; set; }
        public List<ItemValue> LinkBasedConfDir { get; set; }

        #endregion
        
        public RemoteCommissionerPresentationModel(
            IRemoteManagementService remanService, 
            IRecomXMLService recomXMLService, 
            INetworkNodesService nodeService, 
            IRemoteCommissionerView view, 
            IEventAggregator eventAggregator)
        {
            View = view;
            this.recomXMLService = recomXMLService;
            this.eventAggregator = eventAggregator;
            this.nodeService = nodeService;
            this.remanService = remanService;

            // Both commands receive a string parameter from the view. ReCom passes it on to
            // RecomSend unchanged.
            ReComCommand = new DelegateCommand<string>(ReCom);
            XMLCommand = new DelegateCommand<string>(LoadXML);

            SelectedNode = null;
            sendRecom = new RecomSend(this.eventAggregator);
            // ThreadOption.UIThread makes the handler run on the UI thread. Passing true keeps a
            // strong reference, so the event aggregator keeps this model subscribed.
            eventAggregator.GetEvent<NetworkNodeSelectedEvent>().Subscribe(NetworkNodeSelected, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(DolphinEventReceived, ThreadOption.UIThread, true);
            View.SetModel(this);
            recomService = new RecomService();
            DeviceLRNMode = new List<ItemValue>();
            DeviceLRNMode.Add(new ItemValue("Learn in mode", (int)RecomLearnMode.LEARN_IN_MODE));
            DeviceLRNMode.Add(new ItemValue("Learn out mode", (int)RecomLearnMode.LEARN_OUT_MODE));
            DeviceLRNMode.Add(new ItemValue("Exit learn mode", (int)RecomLearnMode.EXIT_LEARN_MODE));

            LinkBasedConfDir = new List<ItemValue>();
            LinkBasedConfDir.Add(new ItemValue("Inbound", (int)RecomDirection.INBOUND));
            LinkBasedConfDir.Add(new ItemValue("Outbound", (int)RecomDirection.OUTBOUND));
            DeviceDesciptionText = "";
            
        }

        public ICommand ReComCommand { get; private set; }

        public ICommand XMLCommand { get; private set; }

        public string DeviceDesciptionText
        {
            get { return _deviceDesciptionText; }
            set { _deviceDesciptionText = value; OnPropertyChanged("DeviceDesciptionText"); }
        }
        
        /// <summary>
        /// Ignores any event that is not a RemanMessage, or that RecomService does not accept as a
        /// ReCom message. A message from the selected node is parsed into that node's RecomInfo,
        /// and SelectedRecomInfo is repointed to it if it differs. A message from any other known
        /// node is parsed into that node's RecomInfo. Parse exceptions are swallowed in that case,
        /// but not for the selected node.
        /// </summary>
        private void DolphinEventReceived(DolphinEvent ev)
        {
            RemanMessage remanMessage = ev as RemanMessage;
            if (remanMessage == null)
                return;

            if (!recomService.IsRecomMsg(remanMessage))
                return;
 
            //check if it targes the selected node and update gui or node list accordingly
            if (SelectedNode != null && remanMessage.SourceID == SelectedNode.ID)
            {
                // GetRecomInfo attaches a new RecomInfo if the selected node had none. The first
                // ReCom reply therefore gives the node its extension.
                RecomInfo tagInfo = SelectedNode.GetRecomInfo();
                
                recomService.ParseRemoteMessage(remanMessage, tagInfo);

                // When nothing was selected yet, ClearRecomLinks sets SelectedRecomInfo to null
                // (already null here) before the node's RecomInfo is assigned.
                if (SelectedRecomInfo == null)
                {
                    ClearRecomLinks();
                    SelectedRecomInfo = tagInfo;
                    UpdateRecomLinks();
                }
                else if (!SelectedRecomInfo.Equals(tagInfo))
                {
                    SelectedRecomInfo = tagInfo;
                    UpdateRecomLinks();
                }
            }
            else
            {
                // Messages from an ID that the node service does not return are dropped.
                NetworkNode node = nodeService.GetNetworkNode(remanMessage.SourceID);
                if (node == null)
                    return;

                
                RecomInfo info = node.GetRecomInfo();
                
                try
                {
                    recomService.ParseRemoteMessage(remanMessage, info);
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Uses GetExtension rather than GetRecomInfo, so selecting a node never attaches a
        /// RecomInfo. A node without one leaves SelectedRecomInfo null until a ReCom message or
        /// LoadXML creates it.
        /// </summary>
        private void NetworkNodeSelected(object node)
        {
            SelectedNode = node as NetworkNode;
            if (SelectedNode != null)
            {

                SelectedRecomInfo = SelectedNode.GetExtension<RecomInfo>();
                if (SelectedRecomInfo != null)
                {
                    UpdateRecomLinks();
                }
                else
                {
                    ClearRecomLinks();
                }
                
            }
            else
            {
                SelectedRecomInfo = null;
                
            }
        }

        private void UpdateRecomLinks()
        {
        }

        private void ClearRecomLinks()
        {
            SelectedRecomInfo = null;
        }

        /// <summary>
        /// Needs a selected node. The file dialog's FileName is empty when no file was chosen, and
        /// the method returns early in that case. An XmlException is shown to the user and stops
        /// the load, while other exceptions from LoadXML propagate. On success the description,
        /// product ID, a fixed manufacturer ID and the loaded flag are written into the node's
        /// RecomInfo.
        /// </summary>
        private void LoadXML(string command)
        {
            if (SelectedNode == null)
            {
                MessageBox.Show("To parse a XML, please select a Node", "No node selected", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // This runs before the dialog opens. A RecomInfo is therefore attached to the node
            // even if the user cancels or the file fails to load.
            SelectedRecomInfo = SelectedNode.GetRecomInfo();
            DeviceDescriptionItem device_item = null;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "XML(*.xml)|*.xml|All files (*.*)|*.*";
            dlg.Title = "Load Device Descriptor file";
            dlg.ShowDialog();
            if (dlg.FileName == "")
            {
                return;
            }
            
            //Load the xml from file
            try
            {
                device_item = recomXMLService.LoadXML(dlg.FileName);
            }
            catch (XmlException ex)
            {
                MessageBox.Show(String.Format("The Selected XML {0} is invalid\n {1}", dlg.FileName, ex.Message), "Invalid XML", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (device_item != null)
            {
                SelectedRecomInfo.DeviceDescription = device_item;
                SelectedRecomInfo.ProductReference = device_item.ProductID;
                // ManufacturerId is set to the constant 255 rather than taken from the loaded
                // description.
                SelectedRecomInfo.ManufacturerId = 255;

                DeviceDesciptionText = String.Format("Name:{0}",device_item.Name) ;
                SelectedRecomInfo.XMLIsLoaded = true;
            }
            else
            {
                MessageBox.Show(String.Format("The Selected XML {0} is invalid \n", dlg.FileName), "Invalid XML", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void ReCom(string command)
        {
            // With no node selected, the ID passed on is 0xFFFFFFFF (uint.MaxValue).
            // SelectedRecomInfo may be null here.
            uint nodeId = (SelectedNode == null) ? 0xFFFFFFFF : SelectedNode.ID;
            sendRecom.Exectue(SelectedRecomInfo, command, remanService, nodeId);
        }
             
        public NetworkNode SelectedNode
        {
            get { return _selectedNode; }
            set { _selectedNode = value; OnPropertyChanged("SelectedNode"); }
        }

        public RecomInfo SelectedRecomInfo
        {
            get { return _recomInfo; }
            set { _recomInfo = value; OnPropertyChanged("SelectedRecomInfo"); }
        }
        public IRemoteCommissionerView View { get; private set; }

    }
    
}
