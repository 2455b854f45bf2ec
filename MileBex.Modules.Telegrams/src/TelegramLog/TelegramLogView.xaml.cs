using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MileBex.Modules.Telegrams.Interfaces;
using MileBex.Modules.Telegrams.Models;
using MileBex.Modules.Telegrams.TelegramLog.Filters;

namespace MileBex.Modules.Telegrams.TelegramLog
{
    /// <summary>
    /// Interaction logic for TelegramLogView.xaml
    /// </summary>
    public partial class TelegramLogView : UserControl, ITelegramLogView
    {
        private TelegramLogPresentationModel _model;

        public TelegramLogView()
        {
            InitializeComponent();
        }

        public void SetModel(ITelegramLogPresentationModel model)
        {
            // The concrete type is required because ApplyFilter and RemoveFilter are called on it.
            _model = (TelegramLogPresentationModel)model;
            DataContext = model;
        }

        /// <summary>
        /// Scrolls the log to its newest row.
        /// </summary>
        public void AutoscrollRefresh()
        {
            // An empty log has nothing to scroll to.
            if (eventList.Items.Count > 0)
                eventList.ScrollIntoView(eventList.Items[eventList.Items.Count - 1]);
        }

        /// <summary>
        /// Opens the filter popup below the filter button pressed, with that filter's items.
        /// </summary>
        private void Filter_Click(object sender, RoutedEventArgs e)
        {
            // Clicks whose original source is not a button are ignored.
            Button button = e.OriginalSource as Button;
            if (button == null)
                return;
            // Each filter button carries its IFilterProvider in Tag.
            popupFilter.FilterProvider = (IFilterProvider)button.Tag;
            popupFilter.ItemsSource = popupFilter.FilterProvider.GetItems();
            popupFilter.PlacementTarget = button;
            popupFilter.IsOpen = true;
        }

        private void PopupFilter_Closed(object sender, System.EventArgs e)
        {
            // Closing the popup without apply or remove leaves the filter as it was.
            if (popupFilter.IsApply)
                _model.ApplyFilter(popupFilter.FilterProvider, popupFilter.ItemsSource.Cast<FilterItem>());
            else if (popupFilter.IsRemove)
                _model.RemoveFilter(popupFilter.FilterProvider);
        }
    }
}
