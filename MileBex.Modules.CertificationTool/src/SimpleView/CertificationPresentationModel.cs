using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Win32;
using MileBex.Infrastructure.ViewModel;
using MileBex.Modules.CertificationTool.Resources.CustomMessageBox;
using MileBex.Modules.CertificationTool.SimpleView.Helpers;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    /// <summary>
    /// Loads a certification file, runs its test cases against the selected device and exports
    /// the report.
    /// </summary>
    public class CertificationPresentationModel : BaseViewModel, ICertificationPresentationModel
    {
        /// <summary>
        /// The loaded certification file; the report is named after it.
        /// </summary>
        public static string FileName = "";

        /// <summary>
        /// The run chosen in the test details dialog, which the report prints.
        /// </summary>
        public static string DataMode = "";

        private readonly IEventAggregator _eventAggregator;
        private readonly INetworkNodesService _nodeService;
        private ProfileCertificationEEPTestCase[] _listofTestCase;
        private double _incrementValue;
        private bool _running;

        public CertificationPresentationModel(ICertificationView view, IEventAggregator eventAggregator, INetworkNodesService nodeService)
        {
            _eventAggregator = eventAggregator;
            _nodeService = nodeService;
            LoadCommand = new DelegateCommand<object>(Load);
            RunCommand = new DelegateCommand<object>(Run);
            ExportCommand = new DelegateCommand<object>(Export);
            View = view;
            View.SetModel(this);
        }

        public ICertificationView View { get; private set; }
        public ICommand LoadCommand { get; private set; }
        public ICommand RunCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        private TestCaseStruct[] _testCases;
        public TestCaseStruct[] TestCases
        {
            get { return _testCases; }
            set
            {
                _testCases = value;
                OnPropertyChanged("TestCases");
            }
        }

        private int _numberOfTests;
        public int NumberOfTests
        {
            get { return _numberOfTests; }
            set
            {
                _numberOfTests = value;
                OnPropertyChanged("NumberOfTests");
            }
        }

        private double _progress;
        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private string _currentAction;
        /// <summary>
        /// What the tester has to do on the device for the running step.
        /// </summary>
        public string CurrentAction
        {
            get { return _currentAction; }
            set
            {
                _currentAction = value;
                OnPropertyChanged("CurrentAction");
            }
        }

        private bool _securityMode;
        public bool SecurityMode
        {
            get { return _securityMode; }
            set
            {
                _securityMode = value;
                OnPropertyChanged("SecurityMode");
            }
        }

        /// <summary>
        /// Reads the certification file and shows its test tree, every status NotExecuted; false
        /// when the file cannot be read.
        /// </summary>
        public bool LoadFile(string file)
        {
            ProfileCertificationEEP eep = new WrapperTestCase().XMLTestCase(file);
            if (eep == null || eep.TestCase == null)
                return false;
            _listofTestCase = eep.TestCase;
            FileName = file;
            InitializeTree();
            return true;
        }

        private void InitializeTree()
        {
            Tuple<TestCaseStruct[], double, int> tree = TestCaseStruct.Initialize(_listofTestCase);
            TestCases = tree.Item1;
            _incrementValue = tree.Item2;
            NumberOfTests = tree.Item3;
            Progress = 0;
        }

        /// <summary>
        /// Runs the loaded test cases against the device: each step waits up to its timeout for the
        /// device's next telegram and compares its data with the step's DataSet. A failed step
        /// fails its test and skips the test's other steps; a case succeeds when all its tests do.
        /// </summary>
        public void RunTests(uint deviceId)
        {
            BlockingCollection<Telegram> received = new BlockingCollection<Telegram>();
            DolphinEventReceivedEvent receivedEvent = _eventAggregator.GetEvent<DolphinEventReceivedEvent>();
            SubscriptionToken token = receivedEvent.Subscribe(e =>
            {
                Telegram telegram = e as Telegram;
                if (telegram != null && telegram.ID == deviceId)
                    received.Add(telegram);
            }, ThreadOption.PublisherThread, true);
            try
            {
                InitializeTree();
                for (int i = 0; i < _listofTestCase.Length; i++)
                {
                    TestCaseStruct testCase = TestCases[i];
                    for (int j = 0; j < testCase.TestList.Length; j++)
                    {
                        Test test = testCase.TestList[j];
                        test.Status = TestStatus.Success;
                        for (int k = 0; k < test.StepList.Length; k++)
                        {
                            if (test.Status == TestStatus.Failed)
                            {
                                test.StepList[k].Status = TestStatus.Skipped;
                                continue;
                            }
                            ProfileCertificationEEPTestCaseTestStep step = _listofTestCase[i].Test[j].Step[k];
                            CurrentAction = step.outboundDeviceAction;
                            Telegram telegram;
                            bool passed = received.TryTake(out telegram, step.timeoutInMs) && Compare(step.DataSet, telegram.Data, test.ValueCheck);
                            test.StepList[k].Status = passed ? TestStatus.Success : TestStatus.Failed;
                            if (!passed)
                                test.Status = TestStatus.Failed;
                        }
                        Progress += _incrementValue;
                        // A new array makes the view show the new statuses.
                        TestCases = TestCases.ToArray();
                    }
                    testCase.Status = testCase.TestList.All(t => t.Status == TestStatus.Success) ? TestStatus.Success : TestStatus.Failed;
                    TestCases = TestCases.ToArray();
                }
            }
            finally
            {
                receivedEvent.Unsubscribe(token);
                CurrentAction = "";
            }
        }

        /// <summary>
        /// True when the data holds the DataSet's bytes: a byte with a value equals it, and in a
        /// test that checks values a byte without one lies between its minimum and maximum, all
        /// without the bits its ignore mask sets. A step without a DataSet takes any telegram.
        /// </summary>
        private static bool Compare(ProfileCertificationEEPTestCaseTestStepDataSet dataSet, byte[] data, bool valueCheck)
        {
            if (dataSet == null || dataSet.TelegramByte == null)
                return true;
            string[] values = ConvertArray.ToStringArray(dataSet.TelegramByte);
            string[] masks = ConvertArray.ToStringArrayIgnoreMask(dataSet.TelegramByte);
            string[] minValues = ConvertArray.ToStringArrayMinValue(dataSet.TelegramByte);
            string[] maxValues = ConvertArray.ToStringArrayMaxValue(dataSet.TelegramByte);
            if (data.Length < values.Length)
                return false;
            for (int i = 0; i < values.Length; i++)
            {
                int keep = ~Convert.ToByte(masks[i], 16);
                int value = data[i] & keep;
                if (values[i] != "xx")
                {
                    if (value != (Convert.ToByte(values[i], 16) & keep))
                        return false;
                }
                else if (valueCheck && (value < (Convert.ToByte(minValues[i], 16) & keep) || value > (Convert.ToByte(maxValues[i], 16) & keep)))
                    return false;
            }
            return true;
        }

        private void Load(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Certification file (*.xml)|*.xml";
            if (_running || dialog.ShowDialog() != true)
                return;
            if (!LoadFile(dialog.FileName))
                ShowError("The certification file " + Path.GetFileName(dialog.FileName) + " could not be loaded.", null);
        }

        /// <summary>
        /// Asks for the tester's details and the device, then runs the tests in the background.
        /// </summary>
        private void Run(object obj)
        {
            if (_running || _listofTestCase == null)
                return;
            TestDetailsPresentationModel.mode = null;
            new TestDetailsView().ShowDialog();
            if (TestDetailsPresentationModel.mode == null)
                return;
            DataMode = TestDetailsPresentationModel.mode;
            SelectDeviceView selectDevice = new SelectDeviceView();
            ((SelectDevicePresentationModel)selectDevice.DataContext).NetworkNodes = _nodeService.GetNetworkNodes();
            selectDevice.ShowDialog();
            if (!SelectDevicePresentationModel.LoadingStatus)
                return;
            uint deviceId = SelectDevicePresentationModel.Node.ID;
            SynchronizationContext context = SynchronizationContext.Current;
            _running = true;
            Task.Run(() =>
            {
                try
                {
                    RunTests(deviceId);
                }
                catch (Exception e)
                {
                    context.Post(s => ShowError("The test run stopped: " + e.Message, e.ToString()), null);
                }
                finally
                {
                    _running = false;
                }
            });
        }

        private void Export(object obj)
        {
            if (!_running && TestCases != null)
                ExportReport.GeneratePDF(TestCases, SecurityMode);
        }

        /// <summary>
        /// Shows the error in the box whose Report button mails it.
        /// </summary>
        private static void ShowError(string message, string stack)
        {
            CustomMsgBox box = new CustomMsgBox(message, stack);
            box.DataContext = new CustomMsgBoxPresentationModel { LabelValue = message, stack = stack };
            box.ShowDialog();
        }
    }
}
