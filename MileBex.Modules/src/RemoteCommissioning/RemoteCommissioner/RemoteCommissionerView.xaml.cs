/*
 * Code-behind for the remote commissioning view. SetModel makes the presentation model the
 * DataContext for all bindings. The toolbar's overflow area is hidden when the toolbar loads.
 * Three text boxes report validation errors through handlers that each set a flag and then call
 * CheckRemoteCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MileBex.Modules.RemoteCommissioning.RemoteCommissioner
{
    /// <summary>
    /// Interaction logic for RemoteCommissionerView.xaml
    /// </summary>
    public partial class RemoteCommissionerView : UserControl, IRemoteCommissionerView
    {
        #region Media validation data members

        /// <summary>
        /// Each flag is true while its text box has no validation error. A flag becomes false when
        /// WPF reports an error Added, and true again on any other action.
        /// </summary>
        private bool textBoxFunctionOK = true;
        private bool textBoxManufacturerOK = true;
        private bool textBoxDestinationOK = true;

        #endregion

        public RemoteCommissionerView()
        {
            InitializeComponent();
        }

        public void SetModel(RemoteCommissionerPresentationModel model)
        {
            this.DataContext = model;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Hide the overflow chevrons that show when there isn't room to display all the buttons
        /// on a tool bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            // Looks up the part named OverflowGrid in the toolbar's template. The null check skips
            // templates that do not define that part.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        #region Media validation methods

        /// <summary>
        /// ValidationErrorEventAction is either Added or Removed. Removed falls into the else
        /// branch and marks the box valid again.
        /// </summary>
        private void TextBoxFunction_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                textBoxFunctionOK = false;
            }
            else
            {
                textBoxFunctionOK = true;
            }

            CheckRemoteCommand();
        }


        /// <summary>
        /// Same rule as the function box, applied to the manufacturer text box's flag.
        /// </summary>
        private void TextBoxManufacturer_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                textBoxManufacturerOK = false;
            }
            else
            {
                textBoxManufacturerOK = true;
            }

            CheckRemoteCommand();
        }


        /// <summary>
        /// Same rule as the function box, applied to the destination text box's flag.
        /// </summary>
        private void TextBoxDestination_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                textBoxDestinationOK = false;
            }
            else
            {
                textBoxDestinationOK = true;
            }

            CheckRemoteCommand();
        }

        private void CheckRemoteCommand()
        {
        }
        #endregion

    }
}
