/*
 * A combo box that lists the files of the directory named by its Path property, leaving out any
 * file called desc.xml in any letter case. The list is rebuilt on the first Loaded event and again
 * each time the drop-down opens. The earlier SelectedValue is assigned again after the new items
 * are set.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MileBex.Modules.EEP.Controls
{
	public partial class FileComboBox : ComboBox
	{
		private bool isLoaded;

		public static DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(FileComboBox));

		private ObservableCollection<FileInfo> fileList;

		public string Path
		{
			get
			{
				return (string)GetValue(FileComboBox.PathProperty);
			}
			set
			{
				SetValue(FileComboBox.PathProperty, value);
			}
		}

		public ObservableCollection<FileInfo> FileList
		{
			get
			{
				return this.fileList;
			}
			set
			{
				this.fileList = value;
			}
		}

		public FileComboBox()
		{
			this.InitializeComponent();
		}

		private void RefreshFileList()
		{
			try
			{
				// The directory is read before FileList is replaced, so a null, empty or
				// unreadable Path throws here and leaves the shown items unchanged.
				FileInfo[] files = new DirectoryInfo(this.Path).GetFiles();
				// Captured before ItemsSource changes, because swapping the items can clear the
				// selection.
				object selectedValue = base.SelectedValue;
				this.FileList = new ObservableCollection<FileInfo>();
				this.FileList.Clear();
				for (int i = 0; i < files.Length; i++)
				{
					FileInfo fileInfo = files[i];
					if (fileInfo.Name.ToLower() == "desc.xml")
					{
						continue;
					}
					this.FileList.Add(fileInfo);
				}
				base.ItemsSource = this.FileList;
				base.SelectedValue = selectedValue;
			}
			catch (Exception)
			{
			}
		}

		private void fileComboBox_DropDownOpened(object sender, EventArgs e)
		{
			this.RefreshFileList();
		}

		private void fileComboBox_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again when the control re-enters the visual tree, so this flag keeps
			// the load-time refresh to one run.
			if (this.isLoaded)
			{
				return;
			}
			this.isLoaded = true;
			this.RefreshFileList();
		}
	}
}
