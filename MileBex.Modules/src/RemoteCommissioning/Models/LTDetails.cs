/*
 * Holds one row of remote-commissioning details as a bindable model: an index, an id, an EEP type,
 * a channel byte, a checked flag and teach-in bytes. Each property setter stores its value and
 * then calls OnPropertyChanged with the property's name. Listeners on PropertyChanged therefore
 * hear of every assignment, even one that writes the same value again.
 */
using MileBex.Modules.Kernel.Protocol;
using System.ComponentModel;

namespace MileBex.Modules.RemoteCommissioning.Models
{
    public class LTDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns through the properties, but no handler can be attached yet, so no change events
        /// fire here; GpTeachIn is not set and stays null.
        /// </summary>
        public LTDetails(int index, int id, EEPType eep, byte channel, bool isChecked)
        {
            RcIndex = index;
            RcId = id;
            RcEep = eep;
            RcChannel = channel;
            RcChecked = isChecked;
        }

        private int _rcIndex;

        private int _rcId;

        private EEPType _rcEep;

        private byte _rcChannel;

        /// <summary>
        /// Only the array reference is kept, so changing its bytes in place raises no
        /// PropertyChanged; assign a new array to notify listeners.
        /// </summary>
        private byte[] _gpTeachIn;

        private bool _rcChecked;

        public int RcIndex
        {
            get
            {
                return _rcIndex;
            }
            set
            {
                _rcIndex = value;
                OnPropertyChanged("RcIndex");
            }
        }

        public int RcId
        {
            get
            {
                return _rcId;
            }
            set
            {
                _rcId = value;
                OnPropertyChanged("RcId");
            }
        }

        public EEPType RcEep
        {
            get
            {
                return _rcEep;
            }
            set
            {
                _rcEep = value;
                OnPropertyChanged("RcEep");
            }
        }

        public byte RcChannel
        {
            get
            {
                return _rcChannel;
            }
            set
            {
                _rcChannel = value;
                OnPropertyChanged("RcChannel");
            }
        }

        public byte[] GpTeachIn
        {
            get
            {
                return _gpTeachIn;
            }
            set
            {
                _gpTeachIn = value;
                OnPropertyChanged("GpTeachIn");
            }
        }

        public bool RcChecked
        {
            get
            {
                return _rcChecked;
            }
            set
            {
                _rcChecked = value;
                OnPropertyChanged("RcChecked");
            }
        }

        // Create the OnPropertyChanged method to raise the event 
        protected void OnPropertyChanged(string name)
        {
            // Copying the event to a local first means a handler removed between the null check
            // and the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        // Define the event
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
