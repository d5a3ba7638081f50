/*
 * Code-behind for a filter control that holds from and to date pickers. Each picker mirrors its
 * chosen date into a companion text box. The view model is reached through the control's
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI
{
    public partial class DayWiseIncentiveFilterUC
    {
        #region Constructor
        public DayWiseIncentiveFilterUC()
        {
            InitializeComponent();

            PreLoadingSettings();
        }
        #endregion

        #region Private Methods
        private void PreLoadingSettings()
        {
        }

        /// <summary>
        /// Returns null if the DataContext is unset or is not a VendorFilterViewModel, because the
        /// "as" cast does not throw on a mismatch.
        /// </summary>
        private VendorFilterViewModel ViewModel()
        {
            return this.DataContext as VendorFilterViewModel;
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Writes the selected date in day-month-year form. Clearing the picker leaves SelectedDate
        /// without a value, so the text box is emptied.
        /// </summary>
        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses the same rule as the from-date handler, so both text boxes always follow their
            // pickers.
            tbxToDate.Text = dpToDate.SelectedDate.HasValue ? dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
