using System;
using System.Collections.Generic;

namespace MileBex.Modules.Kernel.Network
{
    /// <summary>
    /// A device of the radio network, known by its ID. It keeps the signal strength of its last
    /// telegram and one extension per type (EEP profile, GP profile, remote commissioning info).
    /// </summary>
    public class NetworkNode : NetworkComponent
    {
        private readonly Dictionary<Type, object> extensions = new Dictionary<Type, object>();
        private int _dBm;

        public NetworkNode(uint id, string name)
        {
            ID = id;
            Name = name;
        }

        public uint ID { get; private set; }

        public int dBm
        {
            get { return _dBm; }
            set
            {
                _dBm = value;
                OnPropertyChanged("dBm");
            }
        }

        /// <summary>
        /// The node's extensions, as the node list shows them.
        /// </summary>
        public IEnumerable<object> NodeExtensions
        {
            get { return new List<object>(extensions.Values); }
        }

        /// <summary>
        /// Gets the node's extension of type T, or null when it has none.
        /// </summary>
        public T GetExtension<T>() where T : class
        {
            object extension;
            extensions.TryGetValue(typeof(T), out extension);
            return extension as T;
        }

        /// <summary>
        /// Stores the node's extension of type T, replacing the one it had; null removes it.
        /// </summary>
        public void SetExtension<T>(T extension) where T : class
        {
            if (extension == null)
            {
                extensions.Remove(typeof(T));
            }
            else
            {
                extensions[typeof(T)] = extension;
            }
            OnPropertyChanged("NodeExtensions");
        }
    }
}
