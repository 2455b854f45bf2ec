using System;
using System.ComponentModel;
using Microsoft.Practices.Composite.Events;
using MileBex.Modules.Kernel.Services;
using Unity;

namespace MileBex.Modules.Kernel.Operations
{
    /// <summary>
    /// One step of an operation list: polled through Execute until it answers true, then stopped.
    /// It takes the kernel's services from the container KernelModule hands over, so it is made
    /// without constructor arguments.
    /// </summary>
    public abstract class Operation : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal ICommunicationService communicationService;

        protected internal IEventAggregator eventAggregator;

        protected SubscriptionToken eventReceivedToken;

        protected Operation()
        {
            communicationService = Container.Resolve<ICommunicationService>();
            eventAggregator = Container.Resolve<IEventAggregator>();
        }

        /// <summary>
        /// The container the operations take the kernel's services from.
        /// </summary>
        public static IUnityContainer Container { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Builds what is not serialized, such as the operation's commands.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Does the operation's work; false means not done yet, ask again.
        /// </summary>
        public abstract bool Execute();

        public virtual void Stop()
        {
        }

        public virtual object Clone()
        {
            Operation clone = (Operation)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
