/*
 * Mirrors the dates picked in two date pickers into matching text boxes. Each date is formatted by
 * a date extension from the business layer, and a text box is cleared when its picker's selection
 * is removed. The data context is read as a vendor filter view model, which yields null when the
 * context holds any other type.
 */
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for ProfitLossFilterUC.xaml
    /// </summary>
    public partial class ProfitLossFilterUC : UserControl
    {
        public ProfitLossFilterUC()
        {
            this.InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
        }

        private Core.ViewModel.VendorFilterViewModel ViewModel()
        {
            return DataContext as Core.ViewModel.VendorFilterViewModel;
        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedDate is nullable, so a cleared picker empties the text box rather than
            // leaving the last formatted date in place.
            tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            tbxToDate.Text = dpToDate.SelectedDate.HasValue ? dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }
    }
}
