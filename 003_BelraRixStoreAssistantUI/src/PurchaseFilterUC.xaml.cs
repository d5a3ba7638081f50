/*
 * Keeps two text boxes in step with the From and To date pickers, writing each chosen date in
 * day-month-year form. The control reads its VendorFilterViewModel from DataContext through a
 * typed accessor.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for PurchaseFilterUC.xaml
    /// </summary>
    public partial class PurchaseFilterUC : UserControl
    {
        public PurchaseFilterUC()
        {
            
            InitializeComponent();
            PreLoadingSettings();

        }

        private void PreLoadingSettings()
        {
            

        }
        private VendorFilterViewModel ViewModel()
        {
            // The as cast returns null when DataContext is unset or holds another type, so callers
            // must check for null before use.
            return DataContext as VendorFilterViewModel;

        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker leaves SelectedDate without a value, so the box is emptied
            // instead of keeping the previous date.
            tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? (dpFromDate.SelectedDate.Value).ToStringInDDMMYYYYFormat() : "";

        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Works the same way as the From date: a cleared picker gives an empty box.
            tbxToDate.Text = dpToDate.SelectedDate.HasValue ? (dpToDate.SelectedDate.Value).ToStringInDDMMYYYYFormat() : "";

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }

    }
}
