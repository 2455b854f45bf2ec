/*
 * Backs a dialog where the tester enters name, email, company, device name and version before a
 * test or certification run. The bound properties read and write a static UserInformation built
 * from the saved settings, so edits are shared by every instance and outlive the dialog. The two
 * run commands record the mode in a static field, close the window passed as command parameter and
 * save the values to settings; cancel only closes it. IDataErrorInfo reports each empty required
 * field to the binding.
 */
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using MileBex.Infrastructure.ViewModel;
using MileBex.Modules.CertificationTool.Properties;

namespace MileBex.Modules.CertificationTool.SimpleView
{
    public class TestDetailsPresentationModel : BaseViewModel, IDataErrorInfo
    {

        /// <summary>
        /// Created once when the type is first used, from the settings values at that moment; later
        /// instances reuse it instead of reading settings again.
        /// </summary>
        public static UserInformation User = new UserInformation(Settings.Default.NameoftheTester, Settings.Default.Email, Settings.Default.CompanyName, Settings.Default.DeviceName, Settings.Default.DeviceVersion);

        public ICommand CertificationRun { get; private set; }
        public ICommand Cancel { get; private set; }
        public ICommand TestRun { get; private set; }

        /// <summary>
        /// Set to "TestRun" or "CertificationRun" by the last run command; stays null until one of
        /// them runs.
        /// </summary>
        public static string mode;
        public TestDetailsPresentationModel()
        {
            // Reload reads the persisted settings again; the static User already holds the values
            // loaded earlier.
            Settings.Default.Reload();
            // Each command takes the dialog window as its parameter.
            TestRun = new DelegateCommand<Object>(Test);
            CertificationRun = new DelegateCommand<Object>(Certification);
            Cancel = new DelegateCommand<Object>(CancelSelection);
        }

        public void Test(Object obj)
        {
            TestSpec(obj, "TestRun");
        }

        public void Certification(Object obj)
        {
            TestSpec(obj, "CertificationRun");
        }

        /// <summary>
        /// Stores the chosen mode in the static field so other code can read it after the dialog
        /// closes. Settings are copied from User and saved only after the window closes.
        /// </summary>
        private void TestSpec(Object obj, string Mode)
        {
            mode = Mode;
            Window window = obj as Window;
            window.Close();
            // Copies the shared User values into settings so they are stored by the Save call
            // below.
            Settings.Default.NameoftheTester = User.NameoftheTester;
            Settings.Default.Email = User.Email;
            Settings.Default.CompanyName = User.CompanyName;
            Settings.Default.DeviceName = User.DeviceName;
            Settings.Default.DeviceVersion = User.DeviceVersion;
            Settings.Default.Save();
        }

        /// <summary>
        /// Closes without saving settings; edits already written to the static User stay in memory
        /// for this session.
        /// </summary>
        private void CancelSelection(Object obj)
        {
            Window win = obj as Window;
            if (win != null)
                win.Close();
            return;
        }

        /// <summary>
        /// A whole-object error is never reported; only the per-property checks below run.
        /// </summary>
        string IDataErrorInfo.Error { get { return null; } }
        /// <summary>
        /// Returns a message for the named property when its value is null or empty and null
        /// otherwise, e.g. an empty Email gives "Valid Email is Required"; unknown names always
        /// return null.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (columnName == "NameoftheTester")
                {
                    if (string.IsNullOrEmpty(NameoftheTester)) return "Name of the Tester is Required";
                }
                if (columnName == "CompanyName")
                {
                    if (string.IsNullOrEmpty(CompanyName)) return "Company Name is Required";
                }
                if (columnName == "DeviceName")
                {
                    if (string.IsNullOrEmpty(DeviceName)) return "Device Name is Required";
                }
                if (columnName == "Email")
                {
                    if (string.IsNullOrEmpty(Email)) return "Valid Email is Required";
                }
                if (columnName == "DeviceVersion")
                {
                    if (string.IsNullOrEmpty(DeviceVersion)) return "Device Version is Required";
                }


                return null;
            }
        }
        /// <summary>
        /// Each property writes straight through to the static User, so there is no per-instance
        /// copy.
        /// </summary>
        public string NameoftheTester {
            get { return User.NameoftheTester;}
            set {User.NameoftheTester = value; }
        }
        public string Email
        {
            get { return User.Email; }
            set { User.Email = value; OnPropertyChanged("Email"); }
        }
        public string CompanyName
        {
            get { return User.CompanyName; }
            set { User.CompanyName = value; OnPropertyChanged("CompanyName"); }
        }
        public string DeviceName
        {
            get { return User.DeviceName; }
            set { User.DeviceName = value; OnPropertyChanged("DeviceName"); }
        }
        public string DeviceVersion
        {
            get { return User.DeviceVersion; }
            set {User.DeviceVersion = value; OnPropertyChanged("DeviceVersion"); }
        }


    }
    /// <summary>
    /// Plain holder for the tester and device details, with no validation or change notification.
    /// </summary>
    public class UserInformation
    {
        private string nameoftheTester;
        private string email;
        private string companyName;
        private string deviceName;
        private string deviceVersion;

        public UserInformation()
        {
        }

        public string NameoftheTester
        {
            get { return nameoftheTester; }
            set { nameoftheTester = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }
        public string DeviceVersion
        {
            get { return deviceVersion; }
            set { deviceVersion = value; }
        }
        /// <summary>
        /// Fills all five fields in parameter order.
        /// </summary>
        public UserInformation(string nameoftheTester, string email, string companyName, string deviceName, string deviceVersion)
        {
            this.NameoftheTester = nameoftheTester;
            this.Email = email;
            this.CompanyName = companyName;
            this.DeviceName = deviceName;
            this.DeviceVersion = deviceVersion;

        }
    }
}
