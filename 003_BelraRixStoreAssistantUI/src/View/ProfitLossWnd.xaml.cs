/*
 * Code-behind for a profit and loss window. The constructor sets fixed window chrome, the search
 * button opens or closes an expander, and the purchase grid numbers its rows from one.
 * Double-clicking either grid has no effect in this code-behind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.UI.Control;


namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ProfitLossWnd.xaml
    /// </summary>
    public partial class ProfitLossWnd : Window
    {
        #region Construction
        public ProfitLossWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }
        #endregion
        
         #region UI Methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
        #endregion

        #region private methods
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// The `as` cast returns null when DataContext is not a StaffListViewModel.
        /// </summary>
        private StaffListViewModel ViewModel()
        {
            return this.DataContext as StaffListViewModel;
        }
        #endregion 

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the expander, so two clicks leave it as it was.
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }

        private void dayWiseSalesListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void purchaseListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        private void profitLossListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
        }

        
    }
}
