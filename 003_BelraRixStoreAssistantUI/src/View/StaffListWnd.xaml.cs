/*
 * Code-behind for a staff list window. The constructor sets fixed window chrome, the search button
 * opens or closes an expander, the grid numbers its rows from one, and a double-click on a data
 * row runs the view model's EditStaffCommand. DataContext must be a StaffListViewModel, or the
 * double-click path fails on a null view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class StaffListWnd
    {
        public StaffListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }
        // This method contains all default settings which are required for this window.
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
        //get the refrence of view model
        private StaffListViewModel ViewModel()
        {
            // The `as` cast returns null for any other DataContext type.
            return DataContext as StaffListViewModel;
        }

        private void staffListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which this check rejects.
            if (staffListDataGrid.SelectedIndex >= 0 && staffListDataGrid.SelectedIndex < staffListDataGrid.Items.Count)
            {
                // The container is null when the selected row has not been generated, for example
                // when it is scrolled out under virtualization.
                System.Windows.UIElement o = (System.Windows.UIElement)staffListDataGrid.ItemContainerGenerator.ContainerFromItem(staffListDataGrid.SelectedItem);
                //nothing to do if user double clicked on header
                if (o != null && o.IsMouseOver)
                {
                    // Marking the event handled stops it from bubbling further up the element
                    // tree.
                    e.Handled = true;
                    //edit selected item in page for update
                    ViewModel().EditStaffCommand.Execute(staffListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the expander's open state.
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void staffListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the row at index 2 shows 3.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
