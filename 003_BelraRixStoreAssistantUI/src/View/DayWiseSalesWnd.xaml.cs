using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for DayWiseSalesWnd.xaml
    /// </summary>
    public partial class DayWiseSalesWnd : Window
    {
        public DayWiseSalesWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these values override anything the XAML sets.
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

        /// <summary>
        /// Null when DataContext is not a DayWiseSalesViewModel.
        /// </summary>
        private DayWiseSalesViewModel ViewModel()
        {
            return DataContext as DayWiseSalesViewModel;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void dayWiseSalesListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (dayWiseSalesListDataGrid.SelectedIndex >= 0 && dayWiseSalesListDataGrid.SelectedIndex < dayWiseSalesListDataGrid.Items.Count)
            {
                // Only a double-click over the selected row opens its bills, not one on the
                // header or on empty space.
                UIElement row = dayWiseSalesListDataGrid.ItemContainerGenerator.ContainerFromItem(dayWiseSalesListDataGrid.SelectedItem) as UIElement;
                if (row != null && row.IsMouseOver)
                {
                    e.Handled = true;
                    ViewModel().ShowBillsCommand.Execute(dayWiseSalesListDataGrid.SelectedItems);
                }
            }
        }

        private void dayWiseSalesListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so adding one numbers the first row 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
