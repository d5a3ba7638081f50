/*
 * Code-behind for a filter control that copies each date picker's selection into its paired text
 * box, formatted by the ToStringInDDMMYYYYFormat extension, so the two controls show the same
 * date.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.UI
{
    public partial class StaffWiseIncentiveFilterUC : UserControl
    {
        public StaffWiseIncentiveFilterUC()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {                      
        }

        /// <summary>
        /// Uses an as-cast, so it returns null instead of throwing when DataContext is unset or is
        /// not a VendorFilterViewModel; any caller has to handle that null.
        /// </summary>
        private VendorFilterViewModel ViewModel()
        {
            return this.DataContext as VendorFilterViewModel;
        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Empties the text box if the selection is cleared to null.
            this.tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the start date: empties the text box when the selection becomes null.
            this.tbxToDate.Text = dpToDate.SelectedDate.HasValue ? dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {            
        }        
    }
}
