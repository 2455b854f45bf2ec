/*
 * Lists the available connections for the port selector and drives opening, closing and firmware
 * download for the selected one. The constructor builds the commands, wires a background worker
 * whose work step rebuilds the sorted connection list, hands itself to the view, subscribes to key
 * presses and starts a first scan. Opening a connection may re-read firmware data over a second
 * channel on the same port and may send fixed patch packets, then listens for one telegram to
 * decide on a warning. SelectedConnection is shared by every handler and by the view, which reads
 * its WarningKey to fill a tooltip.
 */
namespace MileBex.Modules.Communication.Connections
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using System.Windows;

    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Commands;

    using MileBex.Infrastructure.ViewModel;
    using MileBex.Infrastructure.Events;
    using MileBex.Modules.Communication.Download;
    using MileBex.Modules.Kernel.Services;
    using MileBex.Modules.Kernel.Protocol;
    using MileBex.Modules.Kernel.Events;
    using MileBex.Infrastructure;
    using MileBex.Customization;

    public class ConnectionsPresentationModel : BaseViewModel, IConnectionsPresentationModel
    {
        #region Bindable Properties

        private ICommunicationService _communicationService;
        private IEventAggregator eventAggregator;

        public IConnectionsView View { get; set; }

        public ICommand UpdateCommand { get; private set; }
        public ICommand DownloadCommand { get; private set; }

        public DelegateCommand<string> OpenCommand { get; protected set; }
        public DelegateCommand<string> CloseCommand { get; protected set; }

        private ObservableCollection<Connection> _connectionList;
        public ObservableCollection<Connection> ConnectionList
        {
            get { return _connectionList; }

            set
            {
                _connectionList = value;
                OnPropertyChanged("ConnectionList");
            }
        }

        private Connection _selectedConnection;
        public Connection SelectedConnection
        {
            get { return _selectedConnection; }

            set
            {
                _selectedConnection = value;
                OnPropertyChanged("SelectedConnection");
            }
        }

        /// <summary>
        /// Both flags are set only from module customization in the constructor; DisplayWarnings
        /// gates the empty-telegram warning and USB300Patch gates the packets sent before opening.
        /// </summary>
        private bool DisplayWarnings = false;
        private bool USB300Patch = false;
        private Visibility _FirmwareDownloadVisibility = Visibility.Collapsed;
        public Visibility FirmwareDownloadVisibility
        {
            get { return _FirmwareDownloadVisibility; }
            set
            {
                _FirmwareDownloadVisibility = value;
                OnPropertyChanged("FirmwareDownloadVisibility");
            }
        }

        #endregion

        #region Constructor

        private BackgroundWorkerHelper _backgroundWorker = new BackgroundWorkerHelper();

        public ConnectionsPresentationModel(IConnectionsView view, ICommunicationService communicationService, IEventAggregator eventAggregator)
        {
            this._communicationService = communicationService;
            this.eventAggregator = eventAggregator;

            UpdateCommand = new DelegateCommand<string>(StartConnectionListUpdate);
            DownloadCommand = new DelegateCommand<string>(Download);
            OpenCommand = new DelegateCommand<string>(OnOpenExecuted);
            CloseCommand = new DelegateCommand<string>(OnCloseExecuted);

            // The worker's callbacks must exist before the scan at the end of the constructor
            // runs, since that scan goes through the worker.
            InitBackgroundWorker();

            View = view;
            View.SetModel(this);

            eventAggregator.GetEvent<KeyPressedEvent>().Subscribe(keyPressedHandler);

            ModuleCustomization customization = ModuleCustomization.Instance;
            if (customization.IsEnabled("CommunicationModule.FirmwareDownload"))
                FirmwareDownloadVisibility = Visibility.Visible;
            if (customization.IsEnabled("CommunicationModule.DisplayWarnings"))
                DisplayWarnings = true;
            if (customization.IsEnabled("CommunicationModule.USB300Patch"))
                USB300Patch = true;
            // The first scan is requested last, once View is assigned, because the worker's start
            // callback calls View.SetWorking.
            StartConnectionListUpdate(null);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Opens the selected connection only when it is not already connected. Before opening it
        /// clears the warning, re-reads firmware data if no chip ID is known, and picks a warning
        /// key: warning2 with the flag set when the chip ID is still empty, or warning3 with the
        /// flag cleared when the app name contains GATEWAYCTRL, which wins because it is checked
        /// last.
        /// </summary>
        private void OnOpenExecuted(string parameter)
        {
            if (SelectedConnection == null) return;

            if (!SelectedConnection.IsConnected)
            {
                SelectedConnection.IsWarning = false;
                if (SelectedConnection.ChipID == String.Empty)
                {
                    UpdateFirmwareInformation((SerialConnection)SelectedConnection);
                }
                if (SelectedConnection.ChipID == String.Empty)
                {
                    SelectedConnection.WarningKey = "warning2";
                    SelectedConnection.IsWarning = true;
                }
                if (SelectedConnection.AppName.Contains("GATEWAYCTRL"))
                {
                    SelectedConnection.WarningKey = "warning3";
                    SelectedConnection.IsWarning = false;
                }
                if (USB300Patch) ApplyUSB300Patch((SerialConnection)SelectedConnection);
                // Subscribing before the open command lets the first telegram after opening reach
                // DolphinEventReceived, which then removes the subscription.
                eventAggregator.GetEvent<DolphinEventReceivedEvent>().Subscribe(DolphinEventReceived);
                SelectedConnection.OpenCommand.Execute("");
            }
        }

        /// <summary>
        /// Receives events only while OnOpenExecuted's subscription lasts. The first Telegram ends
        /// the subscription; other event types leave it in place. A telegram with no subtelegrams
        /// sets warning1 when DisplayWarnings is on, unless a warning is already flagged, so an
        /// existing warning2 is kept.
        /// </summary>
        private void DolphinEventReceived(DolphinEvent ev)
        {
            Telegram telegram = ev as Telegram;
            if (telegram != null)
            {
                if ((telegram.SubtelegramList.Count==0) && (DisplayWarnings))
                {
                    if (!SelectedConnection.IsWarning)
                    {
                        SelectedConnection.WarningKey = "warning1";
                        SelectedConnection.IsWarning = true;
                    }
                }
                eventAggregator.GetEvent<DolphinEventReceivedEvent>().Unsubscribe(DolphinEventReceived);
            }
        }

        /// <summary>
        /// Acts only on a connected selection and clears its warning flag before closing.
        /// </summary>
        private void OnCloseExecuted(string parameter)
        {
            if (SelectedConnection == null) return;

            if (SelectedConnection.IsConnected)
            {
                SelectedConnection.IsWarning = false;
                SelectedConnection.CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// F2 drops the port list down when nothing is selected or the selection is not connected;
        /// F5 opens and F6 closes the selection. Without a selection every key except F2 is
        /// ignored, and unknown keys do nothing.
        /// </summary>
        private void keyPressedHandler(string key)
        {
            if ((SelectedConnection == null) && (key != "F2")) return;

            switch (key)
            {
                case "F2":
                    if (SelectedConnection == null)
                    {
                        View.DropDownPort();
                    }
                    else if (!SelectedConnection.IsConnected)
                        View.DropDownPort();
                    break;
                case "F5":
                    OnOpenExecuted(String.Empty);
                    break;
                case "F6":
                    OnCloseExecuted(String.Empty);
                    break;
            }
        }

        #endregion

        #region Business Logic

        /// <summary>
        /// Only asks the worker to run; the scan happens in its DoWork step set in
        /// InitBackgroundWorker. The argument is unused.
        /// </summary>
        private void StartConnectionListUpdate(string arg)
        {
            _backgroundWorker.Execute();
        }

        /// <summary>
        /// Runs as the worker's DoWork step. Ports are ordered by length first, then by
        /// string.Compare, so "COM3" (length 4) precedes "COM10" (length 5), while "COM10" and
        /// "COM12" are compared as strings.
        /// </summary>
        private void UpdateConnectionList(string arg)
        {
            List<Connection> connList = _communicationService.GetConnectionList();
            connList.Sort((a, b) =>
            {
                if (a.Port.Length < b.Port.Length)
                    return -1;
                else if (a.Port.Length > b.Port.Length)
                    return 1;
                else
                    return string.Compare(a.Port, b.Port);
            });

            // A new collection is assigned rather than edited, so the setter raises one
            // ConnectionList change notification.
            ConnectionList = new ObservableCollection<Connection>(connList);

            Connection active = null;

            // Firmware data is read only for serial connections that are not open; the first of
            // them reported as GATEWAY becomes the default choice.
            foreach (Connection c in ConnectionList)
            {
                if ((c is SerialConnection) && (!c.IsConnected))
                {
                    UpdateFirmwareInformation((SerialConnection)c);
                    if ((active == null) && (c.State == ConnectionState.GATEWAY))
                        active = c;
                }
            }

            // An existing selection is kept if the new list still contains it; otherwise the first
            // gateway, else the first entry, is selected. An empty list clears the selection.
            if (ConnectionList.Count > 0)
            {
                if (!ConnectionList.Contains(SelectedConnection))
                {
                    SelectedConnection = active == null ? ConnectionList[0] : active;
                }
            }
            else
                SelectedConnection = null;
        }

        /// <summary>
        /// Reads firmware data through a second SerialConnection on the same port and writes it
        /// into the given connection. A failed open marks it DISABLED with empty app fields; an OK
        /// reply marks it GATEWAY with name, version and chip ID; any other reply, including none,
        /// marks it REPEATER with empty fields. Errors while sending are ignored and leave the
        /// connection unchanged; after a successful open the channel is always closed.
        /// </summary>
        private void UpdateFirmwareInformation(SerialConnection connection)
        {
            SerialConnection backChannel = new SerialConnection();
            if (backChannel.PortFTDI == "")
                return;

            backChannel.Port = connection.Port;
            backChannel.IsWarning = false;

            try
            {
                backChannel.Open(false);
            }
            catch (Exception) // ignore errors
            {
                connection.AppName = "";
                connection.AppVersion = "";
                connection.State = ConnectionState.DISABLED;
                return;
            }

            try
            {
                // read version
                PacketESP3 response = backChannel.SendPacket(new PacketESP3(PacketType.CommonCommand, new byte[] { 3 }, null));
                if ((response != null) && (response.Data[0] == (byte)ReturnType.RET_OK))
                {
                    byte[] data = response.Data;
                    // find end of app description
                    int index = Array.IndexOf(data, (byte)0, 17, 16) - 17;
                    if (index < 0)
                        index = Array.IndexOf(data, (byte)0xff, 17, 16) - 17;
                    if (index < 0)
                        index = 16; // 16 => maximum length of the app description
                    // modify connection information
                    connection.AppName = System.Text.Encoding.ASCII.GetString(data, 17, index);
                    connection.AppVersion = String.Format("{0}.{1}.{2}.{3}", data[1], data[2], data[3], data[4]);
                    connection.ChipID = String.Format(" ID: {0:X2}{1:X2}{2:X2}{3:X2}", data[9], data[10], data[11], data[12]);
                    connection.State = ConnectionState.GATEWAY;
                }
                else
                {
                    connection.State = ConnectionState.REPEATER;
                    connection.AppName = "";
                    connection.AppVersion = "";
                    connection.ChipID = "";
                }
            }
            catch (Exception) // ignore errors
            {
            }

            try
            {
                backChannel.Close();
            }
            catch (Exception) // ignore errors
            {
            }
        }

        /// <summary>
        /// Sends two fixed command packets over a separate channel on the same port; their replies
        /// are not used. A failed open returns silently, and a failed send still closes the channel.
        /// </summary>
        private void ApplyUSB300Patch(SerialConnection connection)
        {
            SerialConnection backChannel = new SerialConnection();
            if (backChannel.PortFTDI == "")
                return;

            backChannel.Port = connection.Port;
            backChannel.IsWarning = false;

            try
            {
                backChannel.Open(false);
            }
            catch (Exception) // ignore errors
            {
                return;
            }

            try
            {
                backChannel.SendPacket(new PacketESP3(PacketType.CommonCommand, new byte[] { 16, 1 }, null));
                backChannel.SendPacket(new PacketESP3(PacketType.SmartAckCommand, new byte[] { 8, 0 }, null));
            }
            catch (Exception) // ignore errors
            {
            }

            backChannel.Close();
        }

        #endregion

        #region Download

        /// <summary>
        /// Needs a selected connection with a PortFTDI, otherwise a warning box names the port. The
        /// dialog is modal and owned by the shell window, and firmware data is re-read after it
        /// closes so the entry reflects the new firmware.
        /// </summary>
        private void Download(string arg)
        {
            if (SelectedConnection == null) return;

            if (SelectedConnection.PortFTDI == "")
            {
                MessageBox.Show(string.Format("No RenleZo Programmer connected to {0}.", SelectedConnection.Port), "MileBex", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            DownloadDialog dlg = new DownloadDialog();
            dlg.ComPort = SelectedConnection.Port;
            dlg.FtdiPort = SelectedConnection.PortFTDI;
            dlg.Owner = AppGlobal.ShellWindow;
            dlg.ShowDialog();

            UpdateFirmwareInformation((SerialConnection)SelectedConnection);
        }

        #endregion

        // BackgroundWork
        private void InitBackgroundWorker()
        {
            // Initialize shows the busy indicator, DoWork rebuilds the list and Completed hides
            // the indicator; when each runs is decided by BackgroundWorkerHelper.
            _backgroundWorker.Initialize = () =>
            {
                View.SetWorking(true);
            };

            _backgroundWorker.DoWork = (e) => UpdateConnectionList(null);

            _backgroundWorker.Completed = (e) => View.SetWorking(false);
        }
    }
}
