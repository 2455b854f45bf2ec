/*
 * Code-behind for a user control. SetModel makes the presentation model the data context for
 * bindings and keeps a reference to it. When the toolbar loads, the control hides the toolbar's
 * overflow area.
 */
namespace MileBex.Modules.Security.SecurityViewer
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using Unity;

    public partial class SecurityView : UserControl, ISecurityView
    {
        private ISecurityViewPresentationModel model;

        public SecurityView()
        {
            InitializeComponent();
        }

        public void SetModel(ISecurityViewPresentationModel model)
        {
            this.DataContext = model;
            this.model = model;
        }

        #region 加载TollBar上的更多项
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // If the toolbar template has no element named OverflowGrid, the cast yields null and
            // nothing is hidden.
            FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
