using MileBex.Modules.Kernel.Protocol.GPChannel;
using System.ComponentModel;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// Pairs a parameter index with a GPChannel. Each setter tells bound screens about the change.
    /// </summary>
    public class ConfigParameterItem : INotifyPropertyChanged
    {
        public string Description { get; set; }

        /// <summary>
        /// A copy with its own channel, so editing the copy's value leaves this one as it is.
        /// </summary>
        public ConfigParameterItem Copy()
        {
            ConfigParameterItem copy = (ConfigParameterItem)MemberwiseClone();
            copy.PropertyChanged = null;
            copy._channel = _channel == null ? null : (GPChannel.GPChannel)_channel.Clone();
            return copy;
        }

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

        private GPChannel.GPChannel _channel;

        public GPChannel.GPChannel Channel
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
