/*
 * Code-behind for the firm list window. It fixes the window's chrome, turns a double-click on the
 * selected grid row into the view model's EditFirmCommand, lets the search button toggle the
 * filter expander, and numbers the grid rows from one. Editing is done by the view model reached
 * through DataContext, which must be a FirmListViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for FirmListWnd.xaml
    /// </summary>
    public partial class FirmListWnd : Window
    {
        public FirmListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        /// <summary>
        /// Runs after InitializeComponent, so these values override any set in the XAML.
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
        
        /// <summary>
        /// Uses an as-cast, so it returns null when DataContext is not a FirmListViewModel, and the
        /// command call below would then throw NullReferenceException.
        /// </summary>
        FirmListViewModel ViewModel()
        {
            return (DataContext as FirmListViewModel);
        }

        #region Events
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
         
        }

        private void firmListDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The range check stops the handler when nothing is selected, because SelectedIndex is
            // -1 then.
            if (firmListDataGrid.SelectedIndex >= 0 &&
                firmListDataGrid.SelectedIndex < firmListDataGrid.Items.Count)
            {
                UIElement element =
                    (UIElement)
                    firmListDataGrid.ItemContainerGenerator.ContainerFromItem(firmListDataGrid.SelectedItem);
                // The mouse must be over the selected row's container, so double-clicks on headers
                // or empty grid space do not start an edit. Marking the event handled stops
                // further processing of the double-click.
                if (element != null && element.IsMouseOver)
                {
                    e.Handled = true;
                    ViewModel().EditFirmCommand.Execute(firmListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            expander.IsExpanded = !expander.IsExpanded;
        }
        #endregion

        private void firmListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1. The header is set each time a row
            // container is loaded.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

    }
}
