/*
 * Code-behind for a user control bound to a telegram gateway presentation model, which SetModel
 * makes both the binding data context and the target of the add-operation command. A double-click
 * or Enter on AddOpList runs that command with "telegram", and opening the popup focuses the list
 * so Enter works at once. The other handlers only scroll the list and change the toolbar's look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileBex.Modules.Telegrams.TelegramGateway
{
    /// <summary>
    /// Interaction logic for TelegramGatewayView.xaml
    /// </summary>
    public partial class TelegramGatewayView : UserControl, ITelegramGatewayView
    {
        ITelegramGatewayPresentationModel _presModel;

        public TelegramGatewayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any AddOpList event, because those handlers call through _presModel
        /// without a null check.
        /// </summary>
        public void SetModel(ITelegramGatewayPresentationModel model)
        {
            this.DataContext = model;
            _presModel = model;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if (lb == null)
                return;

            if (e.AddedItems.Count > 0)
            {
                lb.ScrollIntoView(e.AddedItems[0]);
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // The overflow part is found by name in the toolbar template; if the template has no
            // element of that name, nothing is hidden.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void AddOpList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _presModel.AddOpCommand.Execute("telegram");
        }

        private void AddOpList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsDown && e.Key == Key.Enter)
            {
                _presModel.AddOpCommand.Execute("telegram");
            }
        }

        private void popupButtonContentXAML_PopupOpened(object sender, RoutedEventArgs e)
        {
            AddOpList.Focus();
        }
    }
}
