using System.ComponentModel;
using System.Windows.Media;

namespace MileBex.Modules.Kernel.Network
{
    /// <summary>
    /// Base of the extensions a network node holds; the node list shows each by its name in its colour.
    /// </summary>
    public class NodeExtensionBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public virtual Brush ColorBrush
        {
            get { return Brushes.Gray; }
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
