/*
 * Groups a collection of ConfigParameterItem objects with three integers, StartIndex, EndIndex and
 * Length, as a bindable model. Each setter stores its value and raises PropertyChanged with the
 * property's name. Nothing here keeps the three integers consistent with each other or with the
 * collection's count, so callers must set them together.
 */
using MileBex.Modules.Kernel.Protocol;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MileBex.Modules.RemoteCommissioning.Models
{
    public class LinkedInstance : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until assigned; adding or removing items raises only the collection's own
        /// change events, while this class notifies only when the whole collection is replaced.
        /// </summary>
        private ObservableCollection<ConfigParameterItem> _linkedParameters;

        public ObservableCollection<ConfigParameterItem> LinkedParameters
        {
            get
            {
                return _linkedParameters;
            }
            set
            {
                _linkedParameters = value;
                OnPropertyChanged("LinkedParameters");
            }
        }


        // Create the OnPropertyChanged method to raise the event 
        protected void OnPropertyChanged(string name)
        {
            // Raise the PropertyChanged event
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers the event is null, so the check skips raising it.
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        // Define the event
        public event PropertyChangedEventHandler PropertyChanged;

        private int _startIndex;

        public int StartIndex
        {
            get
            {
                return _startIndex;
            }
            set
            {
                _startIndex = value;
                OnPropertyChanged("StartIndex");
            }
        }

        private int _endIndex;

        public int EndIndex
        {
            get
            {
                return _endIndex;
            }
            set
            {
                _endIndex = value;
                OnPropertyChanged("EndIndex");
            }
        }

        private int _length;

        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
                OnPropertyChanged("Length");
            }
        }
    }
}
