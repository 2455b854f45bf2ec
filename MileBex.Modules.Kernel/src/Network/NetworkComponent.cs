using System.ComponentModel;

namespace MileBex.Modules.Kernel.Network
{
    /// <summary>
    /// A member of the radio network as the node list shows it: a name and the group it belongs to.
    /// </summary>
    public class NetworkComponent : INotifyPropertyChanged
    {
        private string name;
        private string group = "Not defined";

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Group
        {
            get { return group; }
            set
            {
                group = value;
                OnPropertyChanged("Group");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
