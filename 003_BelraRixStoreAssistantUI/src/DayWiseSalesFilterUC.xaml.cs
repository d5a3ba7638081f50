/*
 * Code-behind for a WPF filter control that copies dates chosen in two date pickers into matching
 * text boxes, using the ToStringInDDMMYYYYFormat extension. The from and to pickers are handled
 * the same way and independently.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI
{
	public partial class DayWiseSalesFilterUC : UserControl
	{
		public DayWiseSalesFilterUC()
		{
			InitializeComponent();
            PreLoadingSettings();
		}
        
        private void PreLoadingSettings()
        {
            
        }

        private VendorFilterViewModel ViewModel()
        {
            // The as cast returns null when the DataContext is unset or is another type, so
            // callers must check for null.
            return this.DataContext as VendorFilterViewModel;
        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker makes SelectedDate null, and this check then leaves the text box
            // holding the last date shown.
            if (dpFromDate.SelectedDate.HasValue)
                tbxFromDate.Text = dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpToDate.SelectedDate.HasValue)
                tbxToDate.Text = dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
	}
}
