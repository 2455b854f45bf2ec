/*
 * Identifies a connected radio module and programs firmware into it by running an external
 * command-line tool and reading what it prints. On load, the newer tool (eopx2.exe) is tried
 * first; if it exits with -2, the older tool (eopx.exe) is run instead. Each probe scrapes
 * frequency, type code and step code from the output into shared fields, then maps the type code
 * to a name. It updates the labels and images and fills FileList with firmware descriptor XML
 * files whose names match a wildcard built from those values. The download button then passes the
 * selected descriptor's hex files to the matching tool's write command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using System.Windows.Markup;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Navigation;
using MileBex.Infrastructure;
using MileBex.Modules.Communication;

namespace MileBex.Modules.Communication.Download
{
    /// <summary>
    /// Interaction logic for DownloadDialog.xaml
    /// </summary>
    public partial class DownloadDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Only shown in PortLabel; the tools are addressed through FtdiPort.
        /// </summary>
        public string ComPort  ;
        /// <summary>
        /// Passed to every tool invocation as the -port argument, so it must be set before the
        /// window loads.
        /// </summary>
        public string FtdiPort ;
        
        /// <summary>
        /// Filled by UpdateFileList and bound through the DataContext set in the constructor.
        /// </summary>
        public ObservableCollection<FirmwareInfo> FileList { get; set; }

        /// <summary>
        /// Probe results shared by both probe methods, UpdateFileList and DownloadButton_Click.
        /// They are overwritten only when an output line matches, so a value from the first probe
        /// survives into the fallback probe if its output lacks that line.
        /// </summary>
        private string _freq = null;
        private string _step = null;
        private string _type = null;
        private string _error = null;


        public DownloadDialog()
        {
            InitializeComponent();
            FileList = new ObservableCollection<FirmwareInfo>();
            // Binding to the window itself exposes FileList and SelectedFile to the XAML.
            this.DataContext = this;
        }

        /// <summary>
        /// Probes a module with the older tool and lists firmware from the Firmware folder. It
        /// throws when the tool exits non-zero or when no matching firmware is found.
        /// </summary>
        public void GetChipInfo()
        {
            // Translates the numeric type code printed by the tool into the name used in the
            // labels, in the image choice and in firmware file names.
            IDictionary<int, string> TypeID = new Dictionary<int, string>();
            
            TypeID.Add(0, "TCM300");
            TypeID.Add(1, "STM300");
            TypeID.Add(2, "TCM320");
            TypeID.Add(3, "TCM310");
            TypeID.Add(15, "ASC300");
            TypeID.Add(16, "PTM210");
            TypeID.Add(17, "PTM330");
            TypeID.Add(48, "TCM300");
            TypeID.Add(32, "STM310HW");
            TypeID.Add(33, "STM311HW");
            TypeID.Add(34, "STM312HW");
            TypeID.Add(35, "STM320HW");
            TypeID.Add(36, "STM340HW");
            TypeID.Add(37, "STM350");


            // Only three types change the images below; for any other type this image stays
            // visible, and the other two keep whatever state they already had.
            TCM320Img.Visibility = Visibility.Visible;
            

            Process eopxProcess = new Process();
            ProcessStartInfo eopxInfo = new System.Diagnostics.ProcessStartInfo("eopx.exe",  "-info  -port " + FtdiPort);


            eopxInfo.UseShellExecute = false;
            eopxInfo.RedirectStandardOutput = true;
            eopxInfo.CreateNoWindow = true;
            
            eopxProcess.StartInfo = eopxInfo;
            eopxProcess.Start();

            // All output is read to the end before WaitForExit, so the child process cannot stall
            // on a full output pipe.
            StreamReader sOut = eopxProcess.StandardOutput;

            string sLine;
            // Captures exactly three digits of the frequency, which become the "mhz" part of the
            // file pattern.
            Regex RegFreq = new Regex(@"Modul frequency   : ([0-9][0-9][0-9])");
            // The hex digits are captured and parsed as hex: "30" becomes 48 (TCM300), "0F"
            // becomes 15 (ASC300).
            Regex RegType = new Regex(@"Modul type        : 0x([0-9A-Fa-f]*)");
            // Only uppercase letters after "0x" are captured as the step code.
            Regex RegStep = new Regex(@"Stepcode          : 0x([A-Z]*)");
            Regex RegError = new Regex(@"(.*FAILED.*)");

            OutputBox.Text = "";
            while ((sLine = sOut.ReadLine()) != null)
            {
                // Every line is echoed to OutputBox, so the raw tool output is available when the
                // expander opens on failure.
                OutputBox.Text = OutputBox.Text + sLine + "\r\n";
               
                Match m = RegFreq.Match(sLine);
                if (m.Success) _freq = m.Groups[1].Value;
                m = RegStep.Match(sLine);
                if (m.Success) _step = m.Groups[1].Value;
                m = RegType.Match(sLine);
                if (m.Success) _type = m.Groups[1].Value;
                m = RegError.Match(sLine);
                if (m.Success) _error = m.Groups[1].Value;

            }
            eopxProcess.WaitForExit();

            // A non-zero exit opens the output panel and throws; Window_Loaded catches the
            // exception and shows the message.
            if (eopxProcess.ExitCode != 0)
            {
                OutputExpander.IsExpanded = true;
                eopxProcess.Close();
                throw new Exception(string.Format("Communication failed - see EOPX Output."));
            }
            Console.WriteLine(_freq);
            Console.WriteLine(_step);
            Console.WriteLine(_type);
            eopxProcess.Close();

            int typeint = -1;
            // If no type line was seen, _type is null, TryParse fails, and -1 is used, which is
            // not a key in the table.
            if (!Int32.TryParse(_type, System.Globalization.NumberStyles.HexNumber, null, out typeint))
            {
                typeint = -1;
            }
            _type = "";
            // On a miss, TryGetValue sets _type to null, which overwrites the "" above. No image
            // branch then matches, and the name formats as empty in the label.
            TypeID.TryGetValue(typeint, out _type);

            
            // The arguments are placed as type, step, frequency, e.g. "TCM300 DA 868MHz".
            ModuleLabel.Content = string.Format("{0} {2} {1}MHz", _type, _freq, _step);
            PortLabel.Content = string.Format("{0} - {1}", ComPort, FtdiPort);

            if (_type == "STM300")
            {
                STM300Img.Visibility = Visibility.Visible;
                TCM300Img.Visibility = Visibility.Collapsed;
                TCM320Img.Visibility = Visibility.Collapsed;

            }
            if (_type == "TCM300")
            {
                STM300Img.Visibility = Visibility.Collapsed;
                TCM300Img.Visibility = Visibility.Visible;
                TCM320Img.Visibility = Visibility.Collapsed;
            }
            if (_type == "TCM320")
            {
                STM300Img.Visibility = Visibility.Collapsed;
                TCM300Img.Visibility = Visibility.Collapsed;
                TCM320Img.Visibility = Visibility.Visible;
            }

            // Example: TCM300 at 902 with step DA gives "*TCM300-902mhz-*-DA-fsk"; at 868 the
            // "-fsk" suffix is left off. UpdateFileList appends ".xml".
            string sFileExp = string.Format(@"*{0}-{1}mhz-*-{2}{3}", _type, _freq, _step, _freq == "902" ? @"-fsk" : @"");
            // TCM310 drops the type-specific pattern; DownloadButton_Click also refuses to program
            // this type.
            if (_type == "TCM310")
            {
                sFileExp = "";
            }



            UpdateFileList("Firmware", sFileExp);
            
        }

        /// <summary>
        /// Same probe as GetChipInfo, but with the newer tool, its output format, its type table
        /// and the FirmwareV4 folder. It returns -2 when that tool exits with -2, before any error
        /// handling, so the caller can fall back to the older tool; otherwise it returns 0 or
        /// throws.
        /// </summary>
        public int GetChipInfoV4()
        {
            IDictionary<int, string> TypeID = new Dictionary<int, string>();


            TypeID.Add(0, "TCM400");
            TypeID.Add(1, "STM400");
            TypeID.Add(2, "TCM420");
            TypeID.Add(15, "ASC400");
            TypeID.Add(16, "PTM410");
            TypeID.Add(17, "PTM430");
            TypeID.Add(48, "TCM400");
            TypeID.Add(32, "STM410HW");
            TypeID.Add(33, "STM411HW");
            TypeID.Add(34, "STM412HW");
            TypeID.Add(35, "STM420HW");
            TypeID.Add(36, "STM440HW");


            TCM320Img.Visibility = Visibility.Visible;


            Process eopxProcess = new Process();
            ProcessStartInfo eopxInfo = new System.Diagnostics.ProcessStartInfo("eopx2.exe", "-info  -port " + FtdiPort);


            eopxInfo.UseShellExecute = false;
            eopxInfo.RedirectStandardOutput = true;
            eopxInfo.CreateNoWindow = true;

            eopxProcess.StartInfo = eopxInfo;
            eopxProcess.Start();

            StreamReader sOut = eopxProcess.StandardOutput;

            string sLine;
            // Captures digits and dots, so the frequency text is taken as printed.
            Regex RegFreq = new Regex(@"Module frequency   : ([[0-9.]+)");
            Regex RegType = new Regex(@"Module type        : 0x([0-9A-Fa-f]*)");
            Regex RegStep = new Regex(@"Module stepcode    : 0x([A-Z]*)");
            Regex RegError = new Regex(@"(.*FAILED.*)");

            OutputBox.Text = "";
            while ((sLine = sOut.ReadLine()) != null)
            {
                OutputBox.Text = OutputBox.Text + sLine + "\r\n";

                Match m = RegFreq.Match(sLine);
                if (m.Success) _freq = m.Groups[1].Value;
                m = RegStep.Match(sLine);
                if (m.Success) _step = m.Groups[1].Value;
                m = RegType.Match(sLine);
                if (m.Success) _type = m.Groups[1].Value;
                m = RegError.Match(sLine);
                if (m.Success) _error = m.Groups[1].Value;

            }
            eopxProcess.WaitForExit();

            if (eopxProcess.ExitCode == -2)
            {
                eopxProcess.Close();
                return -2;
            }

                if (eopxProcess.ExitCode != 0)
            {
                OutputExpander.IsExpanded = true;
                eopxProcess.Close();
                throw new Exception(string.Format("Communication failed - see EOPX Output."));
            }
            Console.WriteLine(_freq);
            Console.WriteLine(_step);
            Console.WriteLine(_type);
            eopxProcess.Close();

            int typeint = -1;
            if (!Int32.TryParse(_type, System.Globalization.NumberStyles.HexNumber, null, out typeint))
            {
                typeint = -1;
            }
            _type = "";
            TypeID.TryGetValue(typeint, out _type);


            ModuleLabel.Content = string.Format("{0} {2} {1}MHz", _type, _freq, _step);
            PortLabel.Content = string.Format("{0} - {1}", ComPort, FtdiPort);

            if (_type == "STM400")
            {
                STM300Img.Visibility = Visibility.Visible;
                TCM300Img.Visibility = Visibility.Collapsed;
                TCM320Img.Visibility = Visibility.Collapsed;

            }
            if (_type == "TCM400")
            {
                STM300Img.Visibility = Visibility.Collapsed;
                TCM300Img.Visibility = Visibility.Visible;
                TCM320Img.Visibility = Visibility.Collapsed;
            }
            if (_type == "TCM420")
            {
                STM300Img.Visibility = Visibility.Collapsed;
                TCM300Img.Visibility = Visibility.Collapsed;
                TCM320Img.Visibility = Visibility.Visible;
            }

            // Example: TCM400 at 868 with step DA gives "*TCM400-868mhz-*-DA-erp2", so only the
            // packages for this type, frequency and step are listed.
            string sFileExp = string.Format(@"*{0}-{1}mhz-*-{2}{3}-erp2", _type, _freq, _step, _freq == "902" ? @"-fsk" : @"");
          
            UpdateFileList("FirmwareV4", sFileExp);   
            return 0;
        }
        /// <summary>
        /// Reads a descriptor whose root is &lt;application&gt;, with name, version, description
        /// and a radio_settings child holding dbm, freq and version. A missing name defaults to
        /// "DolphinSniffer". Any other missing element throws here, which ends the listing loop in
        /// UpdateFileList at that file.
        /// </summary>
        private FirmwareInfo LoadXMLInfo(string xmlFile)
        {
            XDocument xmldoc = XDocument.Load(xmlFile);
            if (xmldoc == null)
                return null;

            XElement app = xmldoc.Element("application");
            XElement radiosettings = app.Element("radio_settings");
            FirmwareInfo info = new FirmwareInfo();
            if (app.Element("name") == null)
                info.Name = "DolphinSniffer";
            else
                info.Name = app.Element("name").Value;

            info.Version = app.Element("version").Value;
            
            info.RadioDBm = radiosettings.Element("dbm").Value;
            info.RadioFreq = radiosettings.Element("freq").Value;
            info.RadioVersion = radiosettings.Element("version").Value;
            info.Description = app.Element("description").Value;

            // The full XML path is kept because DownloadFirmare derives both hex file paths from
            // it.
            info.FileName = xmlFile;
            return info;
        }

        /// <summary>
        /// Lists the descriptors in the named folder under the application base directory,
        /// replacing FileList's contents, and selects the first one. The folder name also marks
        /// entries as V4 when it is "FirmwareV4", which picks the tool used for writing.
        /// </summary>
        private void UpdateFileList(string folder, string sFileExp)
        {
            try
            {

                // BaseDirectory normally ends with a separator, so the folder name is appended
                // directly.
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + @folder);


                FileInfo[] files = dir.GetFiles(sFileExp + ".xml");

                FileList.Clear();
                foreach (FileInfo f in files)
                {
                    FirmwareInfo info = LoadXMLInfo(f.FullName);
                    if (info == null)
                    {
                        info = new FirmwareInfo();
                        info.Name = f.Name;
                        info.FileName = f.FullName;
                    }
                    // IsV4 later selects eopx2.exe over eopx.exe in DownloadFirmare.
                    if (folder == "FirmwareV4")
                        info.IsV4 = true;
                    FileList.Add(info);
                }

                // With no matches, indexing the empty list throws inside the try. The catch
                // discards that, and the count check below raises the message the user sees.
                SelectedFile = FileList[0];
                // SelectedFile does not raise change notification itself, so the binding is told
                // here.
                OnPropertyChanged("SelectedFile");

            }
            catch (Exception)
            {
                
            }

            if (FileList.Count == 0)
                throw new Exception(string.Format("Unable to find apropriate DolphinSniffer for\n{0} {1} {2} !" ,_type ,_step, _freq));
           
        }

        public FirmwareInfo SelectedFile { get; set; }

        /// <summary>
        /// Writes the selected firmware with the tool matching its IsV4 flag. Afterwards it sets
        /// the status label from the exit code and a success or error image for each of three
        /// stages from the tool's status lines.
        /// </summary>
        private void DownloadFirmare()
        {
            
            // Lowercasing lets an upper-case ".XML" extension match the replace. Example:
            // "Foo.XML" becomes "foo.hex", with config file "foo_cfg.hex"; both must sit beside
            // the descriptor.
            string hexFile = SelectedFile.FileName.ToLower().Replace(".xml", ".hex");
            string dbFile  = hexFile.Replace(".hex", "_cfg.hex");


            Process eopxProcess = new Process();

            ProcessStartInfo eopxInfo = null;
            if (SelectedFile.IsV4)
                eopxInfo = new ProcessStartInfo("eopx2.exe", string.Format("-write -port \"{0}\" -fprg \"{1}\" -fcfg \"{2}\" -noconform", FtdiPort, hexFile, dbFile));
            else
                eopxInfo = new ProcessStartInfo("eopx.exe", string.Format("-write -port \"{0}\" -fprg \"{1}\" -fcfg \"{2}\" -noconform", FtdiPort, hexFile, dbFile));

            eopxInfo.UseShellExecute = false;
            eopxInfo.RedirectStandardOutput = true;
            eopxInfo.CreateNoWindow = true;

            eopxProcess.StartInfo = eopxInfo;
            eopxProcess.Start();

            StreamReader sOut = eopxProcess.StandardOutput;

            string sLine;
            // Each pattern matches a stage line ending in optional dots and a status word; group 1
            // is that word.
            Regex RegIIL = new Regex(@"Init device '[A-Z0-9]*'[.]*([A-Z]*)$");
            Regex RegConnected = new Regex(@"Connected to '.+'[.]*([A-Z]*)$");
            Regex RegBist = new Regex(@"Build-In-Self-Test[.]*([A-Z]*)$");
            Regex RegError = new Regex(@"(.*FAILED.*)");

            // The flags start false, so a stage whose line never appears shows its error image.
            bool initIIL = false;
            bool initsuccess = false;
            bool bistSuccess = false;

            OutputBox.Text = "";
            while ((sLine = sOut.ReadLine()) != null)
            {
                OutputBox.Text = OutputBox.Text + sLine + "\r\n";

                Match m = RegIIL.Match(sLine);
                if (m.Success)
                {
                    // Only "OK" counts as success, and the last matching line for a stage decides
                    // its flag.
                    initIIL = (m.Groups[1].Value == "OK");
                }
                m = RegBist.Match(sLine);
                if (m.Success)
                {
                    bistSuccess = (m.Groups[1].Value == "OK");
                }
                m = RegConnected.Match(sLine);
                if (m.Success)
                {
                    initsuccess = (m.Groups[1].Value == "OK");
                }
    
            }
            eopxProcess.WaitForExit();
            // The overall status comes from the exit code alone, separate from the per-stage flags
            // below.
            if (eopxProcess.ExitCode != 0)
            {
                OutputExpander.IsExpanded = true;
                StatusLabel.Content = string.Format("Failed to download firmware!", SelectedFile.Name);
                StatusLabel.Foreground = Brushes.Red;
            }
            else
            {
                StatusLabel.Content = string.Format("Firmware download successful!", SelectedFile.Name);
                StatusLabel.Foreground = Brushes.Green;
            }
            eopxProcess.Close();

            // Each stage has a success and an error image, and exactly one of each pair is made
            // visible.
            stepComp.Visibility    = initIIL   ? Visibility.Visible : Visibility.Collapsed;
            stepCompE.Visibility   = !initIIL  ? Visibility.Visible : Visibility.Collapsed;

            stepEop.Visibility     = initsuccess  ? Visibility.Visible : Visibility.Collapsed;
            stepEopE.Visibility    = !initsuccess ? Visibility.Visible : Visibility.Collapsed;

            stepChip.Visibility    = bistSuccess  ? Visibility.Visible : Visibility.Collapsed;
            stepChipE.Visibility   = !bistSuccess ? Visibility.Visible : Visibility.Collapsed;
            
        }

        /// <summary>
        /// TCM310 is rejected before any process is started. Other failures, including a null
        /// SelectedFile, surface as a message box.
        /// </summary>
        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            if (_type == "TCM310")
            {
                MessageBox.Show("TCM310 Modules can not be programmed", "Not supproted", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                DownloadFirmare();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Firmware download", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Tries the newer tool first and falls back to the older one only when it reports -2. Any
        /// exception from either probe or from the file listing is shown in the error panel instead
        /// of closing the window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetChipInfoV4() == -2)
                    GetChipInfo();

            }
            catch (Exception ex)
            {
                this.errorBorder.Visibility = Visibility.Visible;
                errorLabel.Text = ex.Message;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings; nothing happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Opens the link target through the shell and ignores failures to start it. Marking the
        /// event handled stops further processing of the navigation.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
            e.Handled = true;
        }
    }
}
