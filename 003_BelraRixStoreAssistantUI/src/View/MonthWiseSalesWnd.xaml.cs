/*
 * Drives a window that lists month-wise sales. Double-clicking a row sends the selected rows to
 * the view model's ShowDayWiseDetailsCommand, which is found by casting DataContext. The
 * constructor fixes the window's chrome and placement in code. The search button only toggles the
 * filter expander.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for MonthWiseSalesWnd.xaml
    /// </summary>
    public partial class MonthWiseSalesWnd : Window
    {
        public MonthWiseSalesWnd()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so these values override any set for the same
            // properties in XAML.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Centring on the owner only takes effect if the caller sets Owner before showing the
            // window.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private MonthWiseSalesViewModel ViewModel()
        {
            // The `as` cast yields null when DataContext is unset or is another type.
            return this.DataContext as MonthWiseSalesViewModel;
        }

        private void monthWiseSalesListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, so the range check skips double-clicks
            // made with nothing selected.
            if (monthWiseSalesListDataGrid.SelectedIndex >= 0 && monthWiseSalesListDataGrid.SelectedIndex < monthWiseSalesListDataGrid.Items.Count)
            {
                // ContainerFromItem returns null when the row has no generated container, for
                // example when it is virtualized off-screen.
                var selectedItem = monthWiseSalesListDataGrid.ItemContainerGenerator.ContainerFromItem(monthWiseSalesListDataGrid.SelectedItem) as UIElement;
                // Requiring the selected row to be under the mouse ignores double-clicks on
                // headers, scrollbars or empty grid space while a row stays selected.
                if(selectedItem != null && selectedItem.IsMouseOver)
                {
                    e.Handled = true;
                    // The whole SelectedItems collection is passed, so with multi-select the
                    // command receives every selected row.
                    ViewModel().ShowDayWiseDetailsCommand.Execute(monthWiseSalesListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }

        private void btnCancel_Copy_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mainWnd_Loaded_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
