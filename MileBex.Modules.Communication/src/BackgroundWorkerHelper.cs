using System;
using System.ComponentModel;

namespace MileBex.Modules.Communication
{
    /// <summary>
    /// Runs Initialize, then DoWork on a worker thread and Completed back on the thread that
    /// called Execute.
    /// </summary>
    public class BackgroundWorkerHelper
    {
        private readonly BackgroundWorker _backgroundWorker = new BackgroundWorker();

        public BackgroundWorkerHelper()
        {
            _backgroundWorker.DoWork += (sender, e) => DoWork(e);
            _backgroundWorker.RunWorkerCompleted += (sender, e) => Completed(e);
        }

        public Action Initialize { get; set; }

        public Action<DoWorkEventArgs> DoWork { get; set; }

        public Action<RunWorkerCompletedEventArgs> Completed { get; set; }

        /// <summary>
        /// While a run is busy a further call is dropped.
        /// </summary>
        public void Execute()
        {
            if (_backgroundWorker.IsBusy)
                return;
            Initialize();
            _backgroundWorker.RunWorkerAsync();
        }
    }
}
