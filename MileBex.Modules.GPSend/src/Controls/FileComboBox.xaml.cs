/*
 * Lists the .xml files found in the directory named by Path as the combo box items, leaving out
 * manufacturers.xml. The list is rebuilt on the first Loaded event and on every drop-down opening,
 * and the previous selection is put back after each rebuild. If Path is null or the directory
 * can't be read, the exception is swallowed and the current items stay.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MileBex.Modules.GPSend.Controls
{
    /// <summary>
    /// Interaction logic for FileComboBox.xaml
    /// </summary>
    public partial class FileComboBox : ComboBox
    {
        /// <summary>
        /// Registered without metadata or a change callback, so setting Path does not reload the
        /// list until the next load or drop-down.
        /// </summary>
        public static DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(FileComboBox));
        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public ObservableCollection<System.IO.FileInfo> FileList { get; set; }

        private bool _isLoaded = false;

        public FileComboBox()
        {
            InitializeComponent();
        }

        private void RefreshFileList()
        {
            try
            {
                DirectoryInfo directory = new DirectoryInfo(Path);
                FileInfo[] files = directory.GetFiles("*.xml");
                // Saved before ItemsSource is replaced, so it can be reapplied to the rebuilt
                // list.
                object old_selected = this.SelectedValue;
                this.FileList = new ObservableCollection<FileInfo>();
                this.FileList.Clear();
                foreach (FileInfo file in files)
                {
                    // ToLower makes the match case-insensitive, so "Manufacturers.XML" is skipped
                    // too.
                    if (file.Name.ToLower() == "manufacturers.xml")//不显示厂商列表
                    {
                        continue;
                    }
                    this.FileList.Add(file);
                }
                this.ItemsSource = this.FileList;
                this.SelectedValue = old_selected;
            }
            catch (System.Exception)
            {
            }
        }

        private void fileComboBox_DropDownOpened(object sender, System.EventArgs e)
        {
            this.RefreshFileList();
        }

        private void fileComboBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, so this flag limits the load-time refresh to
            // the first event.
            if (this._isLoaded)
            {
                return;
            }
            this._isLoaded = true;
            this.RefreshFileList();
        }
    }
}
