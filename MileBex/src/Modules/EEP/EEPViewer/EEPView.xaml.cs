/*
 * A WPF view that takes its presentation model as DataContext through SetModel and hides its
 * toolbar's overflow area on load.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileBex.Modules.EEP.EEPViewer
{
	public partial class EEPView : UserControl, IEEPView
	{
		public EEPView()
		{
			this.InitializeComponent();
		}

		public void SetModel(IEEPViewPresentationModel model)
		{
			base.DataContext = model;
		}

		private void ToolBar_Loaded(object sender, RoutedEventArgs e)
		{
			ToolBar toolBar = sender as ToolBar;
			// FindName returns null when the template has no part of that name, hence the check.
			FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
			if (overflowGrid != null)
			{
				overflowGrid.Visibility = Visibility.Collapsed;
			}
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
		}
	}
}
