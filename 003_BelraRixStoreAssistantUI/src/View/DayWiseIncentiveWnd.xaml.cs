/*
 * Code-behind for a window that shows a day-wise incentive data grid. The constructor builds the
 * markup-defined UI, then fixes the window's border, size, position and taskbar behaviour; the
 * search button opens or closes an expander, and each grid row is labelled with its 1-based
 * position.
 */
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class DayWiseIncentiveWnd
    {
        public DayWiseIncentiveWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these values override any set in the markup.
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
            // The "as" cast yields null when the DataContext is not a StaffListViewModel, so
            // callers must handle null.
            return DataContext as StaffListViewModel;
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the current state, so the same button both opens and closes the
            // expander.
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void dayWiseIncentiveListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void dayWiseIncentiveListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row (index 0) is labelled 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
