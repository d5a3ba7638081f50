/*
 * Drives a window that lists staff-wise incentives against a StaffListViewModel taken from
 * DataContext. The constructor sets fixed window chrome after XAML loads. The search button
 * toggles the filter expander, and each grid row gets a one-based serial number as its header.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for StaffWiseIncentiveWnd.xaml
    /// </summary>
    public partial class StaffWiseIncentiveWnd : Window
    {
        public StaffWiseIncentiveWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private StaffListViewModel ViewModel()
        {
            // Returns null if DataContext is not a StaffListViewModel.
            return this.DataContext as StaffListViewModel;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search button only shows or hides the filter panel; the filtering itself is not
            // done here.
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }

        private void dayWiseSalesListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void incentiveListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the row at index 4 shows 5. The header is set when a row
            // container loads; with virtualization, recycled containers raise LoadingRow again and
            // get their new index.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
