/*
 * Code-behind for the connections control: it takes the presentation model as data context, shows
 * a warning tooltip under the warning area while that area is visible and closes it after five
 * seconds, rescans ports when the port list drops down, and starts or stops a busy animation on
 * request.
 */
namespace MileBex.Modules.Communication.Connections
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;

    using Microsoft.Practices.Composite.Presentation.Commands;

    using MileBex.Infrastructure.ViewModel;
    using Unity;
    using MileBex.Infrastructure;
    using MileBex.Infrastructure.Events;
    using MileBex.Modules.Kernel.Services;
    using System.Windows.Threading;

    public partial class ConnectionsView : UserControl, IConnectionsView
    {
        private DispatcherTimer timer = new DispatcherTimer();

        public ConnectionsView()
        {
            InitializeComponent();
        }

        #region IConnectionsView Members

        private IConnectionsPresentationModel _model;
        /// <summary>
        /// The warning handler casts the stored model to ConnectionsPresentationModel to read the
        /// selection, so this view works only with that class.
        /// </summary>
        public void SetModel(IConnectionsPresentationModel model)
        {
            this.DataContext = model;
            _model = model;

            WarningGrid.IsVisibleChanged += WarningGrid_IsVisibleChanged;
            timer.Tick += timer_Tick;
            timer.Interval = TimeSpan.FromMilliseconds(5000);
        }
        
        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: it stops itself on its first tick.
            timer.Stop();
            WarningTooltip.IsOpen = false;
        }

        /// <summary>
        /// When the grid becomes visible, the tooltip content is the resource named by the selected
        /// connection's WarningKey, such as warning2, and the timer closes it after 5000 ms; hiding
        /// the grid closes it at once and cancels the timer.
        /// </summary>
        private void WarningGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                WarningTooltip.PlacementTarget = WarningGrid;
                WarningTooltip.Placement = PlacementMode.Bottom;

                WarningTooltip.StaysOpen = true;

                WarningTooltip.IsOpen = true;
                WarningTooltip.Content = FindResource(((ConnectionsPresentationModel)_model).SelectedConnection.WarningKey);

                timer.Start();
            }
            else
            {
                timer.Stop();
                WarningTooltip.IsOpen = false;
            }
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // The selection is restored by item after the scan is requested, so it stays on the
            // same port wherever that now sits.
            object item = comboBox.SelectedItem;
            _model.UpdateCommand.Execute(null);
            comboBox.SelectedItem = item;
        }

        public void DropDownPort()
        {
            portComboBox.IsDropDownOpen = true;
        }

        public void SetWorking(bool isWorking)
        {
            // Beginning the storyboard with isControllable set to true is what allows Stop(this)
            // to halt it later.
            if (isWorking)
            {
                GridWorking.Visibility = Visibility.Visible;
                ((Storyboard)FindResource("Storyboard1")).Begin(this, true);
            }
            else
            {
                GridWorking.Visibility = Visibility.Hidden;
                ((Storyboard)FindResource("Storyboard1")).Stop(this);
            }
        }
        #endregion
    }
}
