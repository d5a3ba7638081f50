/*
 * Code-behind for a fixed-size WPF window that lists month-wise incentives in a data grid. A
 * double-click on the row that is both selected and under the mouse sends the grid's selected
 * items to the view model's ShowDayWiseDetailsCommand. The search button toggles the filter
 * expander.
 */
namespace BelraRix.StoreAssistant.UI.View
{
    using System.Windows;
    using System.Windows.Input;
    using Control;
    using Core.ViewModel;
    using System.Windows.Controls;

    public partial class MonthWiseIncentiveWnd
    {
        public MonthWiseIncentiveWnd()
        {
            InitializeComponent();

            PreLoadingSettings();
        }

        /// <summary>
        /// Called after InitializeComponent, so these settings override any values the XAML gave
        /// for border, resizing, placement and taskbar visibility.
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns null when DataContext is missing or of another type.
        /// </summary>
        private MonthWiseIncentiveViewModel ViewModel()
        {
            var viewModel = DataContext as MonthWiseIncentiveViewModel;

            return viewModel;
        }

        private void monthWiseIncentiveListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = monthWiseIncentiveListDataGrid.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, so this skips double-clicks with no
            // selection.
            if (index >= 0 && index < monthWiseIncentiveListDataGrid.Items.Count)
            {
                var row = (UIElement)monthWiseIncentiveListDataGrid.ItemContainerGenerator.ContainerFromItem(monthWiseIncentiveListDataGrid.SelectedItem);
                // ContainerFromItem gives null when no row container exists for the item.
                // IsMouseOver limits the action to double-clicks on the selected row itself, not
                // on headers or empty grid space.
                if (row != null && row.IsMouseOver)
                {
                    e.Handled = true;
                    // Passes the whole SelectedItems collection, not one item. This throws if
                    // DataContext is not a MonthWiseIncentiveViewModel.
                    ViewModel().ShowDayWiseDetailsCommand.Execute(monthWiseIncentiveListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void btnCancel_Copy_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
