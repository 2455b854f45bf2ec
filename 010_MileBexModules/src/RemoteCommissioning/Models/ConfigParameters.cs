using MileBex.Modules.Kernel.Protocol.GPChannel;
using System.ComponentModel;

namespace MileBex.Modules.RemoteCommissioning.Models
{
    /// <summary>
    /// Pairs a parameter index with a GPChannel. Each setter tells bound screens about the change.
    /// </summary>
    public class ConfigParameters : INotifyPropertyChanged
    {
        private uint _index;

        public uint Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                // The event fires on every assignment, even when the value is unchanged. The
                // string must match the property name or bindings miss it.
                OnPropertyChanged("Index");
            }
        }

        private GPChannel _channel;

        public GPChannel Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        // Create the OnPropertyChanged method to raise the event 
        protected void OnPropertyChanged(string name)
        {
            // Raise the PropertyChanged event
            PropertyChangedEventHandler handler = PropertyChanged;
            // The handler was copied first, so a listener leaving between the check and the call
            // cannot make it null.
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        // Define the event
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
