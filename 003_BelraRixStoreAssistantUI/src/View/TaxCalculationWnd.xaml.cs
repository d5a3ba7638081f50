/*
 * Shows a fixed-size tax calculation dialog that applies its window chrome in code right after the
 * XAML loads. The search button shows or hides an expander, and each data grid row is labelled
 * with a one-based number. Its view model comes from whatever DataContext holds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for TaxCalculationWnd.xaml
    /// </summary>
    public partial class TaxCalculationWnd : Window
    {
        public TaxCalculationWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these values override any set for the same
            // properties in the XAML.
            PreLoadingSettings();
        }

        #region Pre Loading Settings
        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
        #endregion Pre Loading Settings


        #region Shortcut
        private void mainWnd_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        #endregion Shortcut

        #region View Model
        private Core.ViewModel.TaxCalculationViewModel ViewModel()
        {
            // Yields null when DataContext is unset or holds another type, so callers must check
            // the result.
            return DataContext as Core.ViewModel.TaxCalculationViewModel;
        }
        #endregion View Model

        private void taxListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void BtnDeleteClick(object sender, RoutedEventArgs e)
        {
        }

        #region Button Fucntionality
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the current state, opening a collapsed expander and collapsing an
            // open one.
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion Button Fucntionality

        #region grid Loading Rows
        private void taxListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row is headed 1 and the tenth row 10.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
        #endregion grid Loading Rows
    }
}
