/*
 * Drives the GP view by tracking the selected network node and the GPProfile extension attached to
 * it. Node selection arrives through NetworkNodeSelectedEvent and live telegrams through
 * DolphinEventReceivedEvent, both on the UI thread. Telegrams are decoded through the XML service
 * into the profile's items. The node's logged telegrams come from the selected-node service, and
 * LoadData replays the most recent of them into the item value lists. Export and zoom rerun the
 * interpretation over the whole log, and the teach-in header fields are exposed for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using MileBex.Controls;
using MileBex.Controls.Analysis;
using MileBex.Infrastructure;
using MileBex.Infrastructure.ViewModel;
using MileBex.Modules.GP.Services;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Network;
using MileBex.Modules.Kernel.Services;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Win32;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.GP.GPViewer
{
    public class GPViewPresentationModel : BaseViewModel, IGPViewPresentationModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ITelegramService telegramService;
        private readonly IGPXMLService xmlService;
        private readonly ISelectedNodeService selectedNodeService;
        readonly INetworkNodesService nodeService;
        readonly IRenleZoService renlezoService;

        private NetworkNode selectedNode;
        public NetworkNode SelectedNode
        {
            get { return selectedNode; }
            set
            {
                selectedNode = value;
                OnPropertyChanged("SelectedNode");
            }
        }

        /// <summary>
        /// Either null or the GPProfile extension of SelectedNode, set from the node in selection,
        /// setProfile and teach-in handling.
        /// </summary>
        private GPProfile selectedProfile;
        public GPProfile SelectedProfile
        {
            get
            {
                return selectedProfile;
            }
            set
            {
                selectedProfile = value;
                OnPropertyChanged("SelectedProfile");
            }
        }

        /// <summary>
        /// holds current error messages to be displayed under the profile combo box
        /// </summary>
        private string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public GPViewPresentationModel(ITelegramService telegramService, ISelectedNodeService selectedNodeService, IGPXMLService xmlService, IRenleZoService renlezoService, IGPView view, IEventAggregator eventAggregator, INetworkNodesService nodeService)
        {
            ErrorMessage = null;
            View = view;
            // The view receives this model through SetModel before the commands and subscriptions
            // are created.
            View.SetModel(this);
            GPCommand = new DelegateCommand<string>(GPCmd);
            this.eventAggregator = eventAggregator;
            this.xmlService = xmlService;
            this.renlezoService = renlezoService;
            this.nodeService = nodeService;

            ZoomCommand = new DelegateCommand<object>(ZoomChart);
            ExportCommand = new DelegateCommand<string>(ExportValues);

            this.telegramService = telegramService;
            this.selectedNodeService = selectedNodeService;
            // Any property change on the selected-node service rebuilds TelegramLogView from its
            // telegram list.
            this.selectedNodeService.PropertyChanged += selectedNodeService_PropertyChanged;

            TelegramLogView = null;
            SelectedProfile = null;
            // The third argument keeps a strong reference to this subscriber, so the handlers stay
            // subscribed for the model's lifetime.
            eventAggregator.GetEvent<NetworkNodeSelectedEvent>().Subscribe(NetworkNodeSelected, ThreadOption.UIThread, true);

            eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(TelegramReceived, ThreadOption.UIThread, true);
        }

        void selectedNodeService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null list clears the view at once; otherwise the rebuild is queued on
            // Dispatcher.CurrentDispatcher, the dispatcher of the thread raising the change.
            if (selectedNodeService.TelegramList == null)
            {
                TelegramLogView = null;
                return;
            }


            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                lock (selectedNodeService.TelegramListLock)
                {
                    // The list is checked again under TelegramListLock, because it can become null
                    // between the first check and the queued callback running.
                    if (selectedNodeService.TelegramList != null)
                    {
                        TelegramLogView = new ListCollectionView(selectedNodeService.TelegramList);
                        LoadData();
                    }
                    else
                    {
                        TelegramLogView = null;
                    }
                }
            }));

        }

        public ICollectionView TelegramLogView { get; set; }

        /// <summary>
        /// Replays at most the last 300 logged telegrams into the profile items; it does nothing
        /// without a profile, a profile definition or a log view.
        /// </summary>
        private void LoadData()
        {
            //load data from current node's data
            if (SelectedProfile == null) return;
            if (SelectedProfile.Profile == null) return;
            if (TelegramLogView == null) return;

            try
            {
                // The cursor steps back from the last entry, and the forward loop first moves
                // before parsing. With 1000 telegrams the cursor stops at index 699 after 300
                // steps, and indices 700 to 999 are parsed. With 5 telegrams it runs off the
                // start, and all 5 are parsed.
                TelegramLogView.MoveCurrentToLast();
                int i = 0;
                while (i < 300 && TelegramLogView.MoveCurrentToPrevious())
                {
                    i++;
                }

                // Value lists are cleared first, so a replay does not stack onto values from an
                // earlier load.
                foreach (GenericItem item in SelectedProfile.Items)
                {
                    item.ValueList.Clear();
                }

                while (TelegramLogView.MoveCurrentToNext())
                {
                    // Entries that are not Telegram become null, which ParseDataMessage ignores.
                    var telegram = TelegramLogView.CurrentItem as Telegram;
                    ParseDataMessage(telegram, SelectedProfile);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The command string comes from the view: "setProfile" interprets the entered teach-in
        /// bytes for the selected node, and "clearProfile" detaches the profile.
        /// </summary>
        private void GPCmd(string command)
        {
            switch (command)
            {
                case "setProfile":
                    if (TeachInMsg != null && SelectedNode != null && TeachInMsg.Length > 0)
                    {
                        // The profile is read back from the node's extension after interpretation,
                        // and the header is refreshed from it.
                        xmlService.InterpretTeachInMsg(TeachInMsg, SelectedNode);
                        SelectedProfile = SelectedNode.GetExtension<GPProfile>();
                        DisplayHeader();
                    }
                    break;
                case "clearProfile":
                    if (SelectedProfile != null)
                    {
                        SelectedProfile.Items.Clear();
                        SelectedProfile = null;
                        // The node's extension is set to null so that a later selection of this
                        // node finds no profile; ManuID, DataDirection and TeachInMsg are reset
                        // alongside.
                        SelectedNode.SetExtension<GPProfile>(null);

                        ManuID = 0;
                        DataDirection = "";
                        TeachInMsg = new byte[] {};
                    }
                    break;
            }
        }

        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// Writes a semicolon-separated log with one row per telegram. For items Temp (NumericItem,
        /// units C) and Switch, the header is "Timestamp;Temp [C];Switch;", and an item without a
        /// new value in a telegram gets an empty cell.
        /// </summary>
        private void ExportValues(object arg)
        {
            if (SelectedProfile == null) return;

            var sfd = new SaveFileDialog {Filter = "Comma Separated Value File (*.csv)|*.csv|All files (*.*)|*.*", Title = "Export GP log data"};
            sfd.ShowDialog();

            // A cancelled dialog leaves FileName empty, so nothing is written.
            if (sfd.FileName == "") return;

            var sw = new StreamWriter(sfd.FileName);

            sw.Write("Timestamp;");

            foreach (var item in SelectedProfile.Items)
            {
                if (item is NumericItem)
                    sw.Write("{0} [{1}];", item.Name, ((NumericItem)item).Units);
                else
                    sw.Write("{0};", item.Name);
            }
            sw.WriteLine();

            try
            {
                foreach (Telegram telegram in TelegramLogView)
                {
                    // Each telegram is interpreted into the profile items with false as the last
                    // argument, unlike the live path, which passes true.
                    xmlService.InterpretData(SelectedProfile, SelectedProfile.Profile, telegram, false);

                    sw.Write("{0};", telegram.Timestamp);
                    foreach (var item in SelectedProfile.Items)
                    {
                        if (item.HasNewValue)
                        {
                            sw.Write("{0};", item.val);
                        }
                        else
                        {
                            sw.Write(";");
                        }
                    }
                    sw.WriteLine();
                }
            }
            catch (Exception)
            {
            }

            // Reached after any exception in the loop as well, so rows written up to that point
            // remain in the file.
            sw.Close();
        }

        public ICommand ZoomCommand { get; private set; }

        /// <summary>
        /// shows a new dialog with a zoomed version of the currently selected data
        /// </summary>
        /// <param name="arg"></param>
        private void ZoomChart(object arg)
        {
            // Collects timestamp and value pairs for one item across the whole log and shows them
            // in a modal AnalysisWindow owned by the shell window.
            if (TelegramLogView == null) return;
            Mouse.OverrideCursor = Cursors.Wait;

            var item = arg as GenericItem;
            var data = new List<TimeValue>();
            if (item == null)
            {
                // The wait cursor is cleared on this early return as well as after the loop, so it
                // does not stay on.
                Mouse.OverrideCursor = null;
                return;
            }

            try
            {
                foreach (Telegram telegram in TelegramLogView)
                {
                    xmlService.InterpretData(SelectedProfile, SelectedProfile.Profile, telegram, false);
                    if (item.HasNewValue)
                        data.Add(new TimeValue {Timestamp = telegram.Timestamp, Value = item.val});
                }
            }
            catch (Exception)
            {
            }
            Mouse.OverrideCursor = null;

            Window zoomWindow = new AnalysisWindow(item.Name, data) {Owner = AppGlobal.ShellWindow};
            zoomWindow.ShowDialog();
        }

        /// <summary>
        /// The PropertyChanged handler moves from the old node to the new one, so only the current
        /// node is watched.
        /// </summary>
        private void NetworkNodeSelected(Object node)
        {
            if (SelectedNode != null)
                SelectedNode.PropertyChanged -= SelectedNode_PropertyChanged;

            // With no node, the check that follows drops the current profile.
            SelectedNode = node as NetworkNode;

            if (SelectedNode != null)
                SelectedNode.PropertyChanged += SelectedNode_PropertyChanged;

            if (node == null)
            {
                SelectedProfile = null;
                return;
            }

            // The teach-in header is shown only when the profile carries teach-in data, and then
            // the log is replayed into the items.
            SelectedProfile = SelectedNode.GetExtension<GPProfile>();
            if(SelectedProfile != null)
            {
                if(SelectedProfile.TeachInData != null)
                    DisplayHeader();
                LoadData();
            }
        }

        void SelectedNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-running selection when a node's extensions change picks up a profile that gets
            // attached after the node was selected.
            if (e.PropertyName == "NodeExtensions" && SelectedNode != null && SelectedNode.GetExtension<GPProfile>() != null)
                NetworkNodeSelected(SelectedNode);
        }

        public int ManuID
        {
            get { return _manuID; }
            set
            {
                _manuID = value;
                OnPropertyChanged("ManuID");
            }
        }

        public int ProductID
        {
            get { return _productID; }
            set
            {
                _productID = value;
                OnPropertyChanged("ProductID");
            }
        }

        private int _manuID;
        private int _productID;

        public string DataDirection
        {
            get { return dataDirection; }
            set
            {
                dataDirection = value;
                OnPropertyChanged("DataDirection");
            }
        }

        public byte[] TeachInMsg
        {
            get { return _teachInMsg; }
            set
            {
                _teachInMsg = value;
                OnPropertyChanged("TeachInMsg");
            }
        }

        private string dataDirection;
        private byte[] _teachInMsg;


        /// <summary>
        /// Copies teach-in bytes, manufacturer and product ID from the profile into the bound
        /// header properties.
        /// </summary>
        private void DisplayHeader()
        {
            if (SelectedProfile == null) return;

            TeachInMsg = SelectedProfile.TeachInData;
            ManuID = SelectedProfile.Manufacturer;
            ProductID = selectedProfile.ProductID;
        }


        public void TelegramReceived(DolphinEvent ev)
        {
            var telegram = ev as Telegram;

            if (telegram == null)
                return;

            // When the node has gained a profile that is not selected yet, this telegram only
            // triggers reselection, which replays the log, and is not parsed by itself.
            if (SelectedProfile == null && SelectedNode != null && SelectedNode.GetExtension<GPProfile>() != null)
            {
                NetworkNodeSelected(SelectedNode);
                return;
            }

            switch (telegram.Choice)
            {
                case ERP2.Data:
                    ParseTI(telegram);
                    break;
                case ERP2.Explorative:
                case ERP2.Type3:
                    {
                        // Data telegrams are parsed only when they come from the selected node, or
                        // when no node is selected.
                        if (SelectedNode == null || telegram.ID == SelectedNode.ID)
                        {
                            ParseDataMessage(telegram, SelectedProfile);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only Explorative and Type3 telegrams are interpreted, through InterpretData and
        /// InterpretSelectiveData respectively; other choices fall through.
        /// </summary>
        private void ParseDataMessage(Telegram telegram, GPProfile profile)
        {
            if (telegram == null || profile == null || profile.Profile == null)
                return;

            switch (telegram.Choice)
            {
                case ERP2.Explorative:
                    xmlService.InterpretData(profile, SelectedProfile.Profile, telegram, true);
                    break;
                case ERP2.Type3:
                    xmlService.InterpretSelectiveData(profile, SelectedProfile.Profile, telegram, true);
                    break;
            }
        }




        private void ParseTI(Telegram telegram)
        {
            // A teach-in from any sender is interpreted into the node found for the telegram's ID,
            // but the selected profile and header refresh only when that node is the selected one.
            xmlService.InterpretTeachInMsg(telegram.Data, nodeService.GetNetworkNode(telegram.ID, true));

            if (SelectedNode != null && SelectedNode.ID == telegram.ID)
            {
                SelectedProfile = SelectedNode.GetExtension<GPProfile>();
                DisplayHeader();
            }
        }

        /// <summary>
        /// True for the Data, CmdNotification, Explorative and Type3 choices.
        /// </summary>
        private bool isGPTelegram(Telegram telegram)
        {
            return telegram.Choice == ERP2.Data ||
                   telegram.Choice == ERP2.CmdNotification ||
                   telegram.Choice == ERP2.Explorative ||
                   telegram.Choice == ERP2.Type3;
        }

        public IGPView View { get; private set; }
        public ICommand GPCommand { get; private set; }
    }
}
