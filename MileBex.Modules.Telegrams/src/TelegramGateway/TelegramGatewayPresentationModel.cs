using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using MileBex.Modules.Kernel.Operations;
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    /// <summary>
    /// The gateway's operation list: the view adds operations to it and runs it in order.
    /// </summary>
    public class TelegramGatewayPresentationModel : ITelegramGatewayPresentationModel
    {
        public TelegramGatewayPresentationModel(ITelegramGatewayView view)
        {
            Operations = new ObservableCollection<Operation>();
            AddOpCommand = new DelegateCommand<string>(OnAddOp);
            RunCommand = new DelegateCommand<object>(OnRun);
            // ITelegramGatewayPresentationModel hands out the concrete view.
            View = (TelegramGatewayView)view;
            View.SetModel(this);
        }

        public TelegramGatewayView View { get; private set; }

        public ICommand AddOpCommand { get; private set; }

        public ICommand RunCommand { get; private set; }

        public ObservableCollection<Operation> Operations { get; private set; }

        /// <summary>
        /// "telegram" adds an operation that sends a new telegram.
        /// </summary>
        private void OnAddOp(string kind)
        {
            if (kind == "telegram")
                Operations.Add(new SendTelegramOperation { TelegramToSend = new Telegram() });
        }

        /// <summary>
        /// Runs the operations in list order off the UI thread: each is polled until its Execute
        /// answers true, then stopped.
        /// </summary>
        private void OnRun(object parameter)
        {
            List<Operation> operations = new List<Operation>(Operations);
            Task.Run(() =>
            {
                foreach (Operation operation in operations)
                {
                    while (!operation.Execute())
                        Thread.Sleep(10);
                    operation.Stop();
                }
            });
        }
    }
}
