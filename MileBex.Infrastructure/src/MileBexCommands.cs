using Microsoft.Practices.Composite.Presentation.Commands;

namespace MileBex.Infrastructure
{
    /// <summary>
    /// This class is used to expose commands to be used by Xaml.  It is a good idea to 
    /// expose commands through a separate class if those commands
    /// will be used in a loosely coupled way such as pub/sub or the Event Aggregator.  
    /// Otherwise you will end up with a tight coupling anyway.
    /// Exposing all commands in one well-known place also makes it easy for other
    /// developers to find out what commands are available to be used.
    /// While the CompositeCommand supports being a singleton, we 
    /// decided to use static commands instead to make it easier to use in Xaml.
    /// </summary>
    public static class MileBexCommands
    {
        /// <summary>
        /// Each command exists from type initialisation, so bindings see null only if a setter
        /// assigns it.
        /// </summary>
        private static CompositeCommand saveAllCommand = new CompositeCommand();

        public static CompositeCommand SaveAllCommand
        {
            get { return saveAllCommand; }
            // The setter replaces the shared command; commands registered on the old instance are
            // not carried over, and anything already holding the old one keeps it.
            set { saveAllCommand = value; }
        }

        private static CompositeCommand loadAllCommand = new CompositeCommand();

        public static CompositeCommand LoadAllCommand
        {
            get { return loadAllCommand; }
            set { loadAllCommand = value; }
        }

        private static CompositeCommand submitAllOrdersCommand = new CompositeCommand();

        public static CompositeCommand SubmitAllOrdersCommand
        {
            get { return submitAllOrdersCommand; }
            set { submitAllOrdersCommand = value; }
        }

        private static CompositeCommand cancelAllOrdersCommand = new CompositeCommand();

        public static CompositeCommand CancelAllOrdersCommand
        {
            get { return cancelAllOrdersCommand; }
            set { cancelAllOrdersCommand = value; }
        }
    }
}
