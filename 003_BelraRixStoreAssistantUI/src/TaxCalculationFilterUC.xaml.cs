/*
 * Code-behind for a from/to date filter control. Each date picker's selection is copied into its
 * matching text box as text formatted by ToStringInDDMMYYYYFormat, and the text box is cleared
 * when the picker has no date.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI
{
    public partial class TaxCalculationFilterUC : UserControl
    {
        public TaxCalculationFilterUC()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
        }

        /// <summary>
        /// Yields null when DataContext is unset or is not a VendorFilterViewModel, so callers must
        /// check the result.
        /// </summary>
        private VendorFilterViewModel ViewModel()
        {
            return this.DataContext as VendorFilterViewModel;
        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker empties the text box instead of leaving the previous date shown.
            tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the from-date handler for the end of the range.
            tbxToDate.Text = dpToDate.SelectedDate.HasValue ? dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
