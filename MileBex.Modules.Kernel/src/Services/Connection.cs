using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace MileBex.Modules.Kernel.Services
{
    /// <summary>
    /// A port a gateway may be on, with what was last read from it; OpenCommand opens it as the
    /// program's link to the gateway and CloseCommand closes it.
    /// </summary>
    public abstract class Connection : INotifyPropertyChanged
    {
        private string port;
        private string portFTDI;
        private bool isConnected;
        private bool isWarning;
        private string warningKey;
        private string chipID = String.Empty;
        private string appName = String.Empty;
        private string appVersion = String.Empty;
        private ConnectionState state;

        protected Connection()
        {
            OpenCommand = new DelegateCommand<object>(p => OpenActive());
            CloseCommand = new DelegateCommand<object>(p => Close());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand OpenCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public string Port
        {
            get { return port; }
            set { port = value; OnPropertyChanged("Port"); }
        }

        /// <summary>
        /// The FTDI programmer on this port, "" when there is none.
        /// </summary>
        public string PortFTDI
        {
            get { return portFTDI; }
            set { portFTDI = value; OnPropertyChanged("PortFTDI"); }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            protected set { isConnected = value; OnPropertyChanged("IsConnected"); }
        }

        public bool IsWarning
        {
            get { return isWarning; }
            set { isWarning = value; OnPropertyChanged("IsWarning"); }
        }

        public string WarningKey
        {
            get { return warningKey; }
            set { warningKey = value; OnPropertyChanged("WarningKey"); }
        }

        public string ChipID
        {
            get { return chipID; }
            set { chipID = value; OnPropertyChanged("ChipID"); }
        }

        public string AppName
        {
            get { return appName; }
            set { appName = value; OnPropertyChanged("AppName"); }
        }

        public string AppVersion
        {
            get { return appVersion; }
            set { appVersion = value; OnPropertyChanged("AppVersion"); }
        }

        public ConnectionState State
        {
            get { return state; }
            set { state = value; OnPropertyChanged("State"); }
        }

        /// <summary>
        /// Opens the port; an active connection becomes the program's link to the gateway and
        /// what it receives is published.
        /// </summary>
        public abstract void Open(bool active);

        public abstract void Close();

        /// <summary>
        /// A port that cannot be opened (in use or gone) is marked DISABLED, as the probe marks it.
        /// </summary>
        private void OpenActive()
        {
            try
            {
                Open(true);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                State = ConnectionState.DISABLED;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
