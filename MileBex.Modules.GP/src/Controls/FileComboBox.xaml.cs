/*
 * Fills the combo box with the .xml files in the directory named by the Path dependency property,
 * leaving out manufacturers.xml. The list is built once on the first Loaded event and rebuilt each
 * time the drop-down opens, and the previous SelectedValue is put back after each rebuild.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace MileBex.Modules.GP.Controls
{
    public partial class FileComboBox
    {
        public ObservableCollection<FileInfo> FileList { get; set; }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public static DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(FileComboBox));

        public FileComboBox()
        {
            InitializeComponent();
        }


        private void RefreshFileList()
        {
            try
            {
                // If Path is null, empty or not an existing directory, DirectoryInfo or GetFiles
                // throws, and the catch keeps the previous list and ItemsSource unchanged.
                var fileDir = new DirectoryInfo(Path);

                var files = fileDir.GetFiles("*.xml");

                // The selection is saved before ItemsSource is replaced and written back
                // afterwards, so a value that still matches an item stays selected.
                var tmpSelection = SelectedValue;

                FileList = new ObservableCollection<FileInfo>();
                FileList.Clear();
                foreach (var file in files)
                {
                    // The name is lowercased before comparing, so MANUFACTURERS.XML is skipped as
                    // well.
                    if (file.Name.ToLower() == "manufacturers.xml") continue;

                    FileList.Add(file);
                }

                ItemsSource = FileList;
                SelectedValue = tmpSelection;
            }
            catch (Exception)
            {
                // Ignored because no directory may be selected
            }
        }

        private void fileComboBox_DropDownOpened(object sender, EventArgs e)
        {
            RefreshFileList();
        }

        private bool _isLoaded;

        private void fileComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the control re-enters the visual
            // tree, so this flag limits the load-time refresh to the first time.
            if (_isLoaded) return;

            _isLoaded = true;
            RefreshFileList();
        }
    }
}
