using System.Windows;
using Microsoft.Practices.Composite.Events;
using MileBex.Infrastructure;
using MileBex.Infrastructure.Events;

namespace MileBex
{
    /// <summary>
    /// Links the shell window to the program: makes it the owner window and publishes its key presses.
    /// </summary>
    public class ShellPresenter
    {
        private readonly IEventAggregator eventAggregator;

        public ShellPresenter(IShellView view, IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            View = view;
            AppGlobal.ShellWindow = view as Window;
            View.SetModel(this);
        }

        public IShellView View { get; private set; }

        /// <summary>
        /// Publishes the pressed key's name, e.g. "F5", on KeyPressedEvent.
        /// </summary>
        public void KeyPressed(string key)
        {
            eventAggregator.GetEvent<KeyPressedEvent>().Publish(key);
        }
    }
}
