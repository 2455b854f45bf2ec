using System.Windows.Controls;
using MileBex.Controls;
using Microsoft.Research.DynamicDataDisplay;

namespace MileBex.Modules.Statistics.Subtelegrams
{
    /// <summary>
    /// Interaction logic for SubtelegramsView.xaml: a chart of the sub-telegrams; it has no
    /// histogram.
    /// </summary>
    public partial class SubtelegramsView : UserControl, ISubtelegramsView
    {
        public SubtelegramsView()
        {
            InitializeComponent();
        }

        public ISubtelegramsPresentationModel Model
        {
            // Null when the DataContext is not a sub-telegrams model.
            get { return DataContext as ISubtelegramsPresentationModel; }
            set { DataContext = value; }
        }

        public ChartPlotter GetChart()
        {
            return SubtelegramChart;
        }

        public HistogramChart GetHistogram()
        {
            // Always null, since this view has no histogram.
            return null;
        }
    }
}
