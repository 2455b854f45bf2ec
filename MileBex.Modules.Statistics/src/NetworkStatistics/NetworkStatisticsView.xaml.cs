using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using MileBex.Controls;
using Microsoft.Research.DynamicDataDisplay;

namespace MileBex.Modules.Statistics.NetworkStatistics
{
    /// <summary>
    /// Interaction logic for NetworkStatisticsView.xaml
    /// </summary>
    public partial class NetworkStatisticsView : UserControl, INetworkStatisticsView
    {
        public NetworkStatisticsView()
        {
            InitializeComponent();
        }

        public INetworkStatisticsPresentationModel Model
        {
            // Returns null when the DataContext holds anything other than this model type.
            get { return DataContext as INetworkStatisticsPresentationModel; }
            set { DataContext = value; }
        }

        public ChartPlotter GetChart()
        {
            return null;
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            var toolBar = sender as ToolBar;
            // The template's OverflowGrid holds the overflow toggle, so collapsing it hides that
            // button. FindName gives null if the template has no such part, hence the check.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Test X convert.
    /// </summary>
    public partial class TestXConvert  : IValueConverter
    {           
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: no value is ever converted back.
            return null;
        }
    }

    /// <summary>
    /// Test Y convert.
    /// </summary>
    public class TestYConvert : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a TimeValue is unwrapped to a double for plotting. Any other input yields null.
            if (value is TimeValue)
            {
                return ((TimeValue)value).Value;
            }


            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: no value is ever converted back.
            return null;
        }
    }
}
