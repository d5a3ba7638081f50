using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for VendorListWnd.xaml
    /// </summary>
    public partial class VendorListWnd : Window
    {
        public VendorListWnd()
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

        /// <summary>
        /// Null when DataContext is not a VendorListViewModel.
        /// </summary>
        private VendorListViewModel ViewModel()
        {
            return DataContext as VendorListViewModel;
        }

        private void vendorListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (vendorListDataGrid.SelectedIndex >= 0 && vendorListDataGrid.SelectedIndex < vendorListDataGrid.Items.Count)
            {
                // Only a double-click over the selected row opens it, not one on the header or
                // on empty space.
                UIElement row = vendorListDataGrid.ItemContainerGenerator.ContainerFromItem(vendorListDataGrid.SelectedItem) as UIElement;
                if (row != null && row.IsMouseOver)
                {
                    e.Handled = true;
                    ViewModel().EditVendorCommand.Execute(vendorListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void vendorListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Zero-based index plus one, so the first row shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
