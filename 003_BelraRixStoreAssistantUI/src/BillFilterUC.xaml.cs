/*
 * Keeps two read-only date text boxes in step with their date pickers. When a picker's selected
 * date changes, its handler writes that date to the paired text box using the
 * ToStringInDDMMYYYYFormat extension. The radio-button handlers and the Loaded handler do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for BillFilterUC.xaml
    /// </summary>
    public partial class BillFilterUC : UserControl
    {
        public BillFilterUC()
        {
            InitializeComponent(); 
        }

        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker makes SelectedDate null. The guard avoids reading Value in that
            // case, so the text box keeps its previous text instead of being emptied.
            if (this.dpFromDate.SelectedDate.HasValue)
                this.tbxFromDate.Text = this.dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        /// <summary>
        /// Mirrors the from-date handler for the end of the range.
        /// </summary>
        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.dpToDate.SelectedDate.HasValue)
                this.tbxToDate.Text = this.dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        private void rbItemName_Checked(object sender, RoutedEventArgs e)
        {
        
        }

        private void rbItemCode_Checked(object sender, RoutedEventArgs e)
        {
     
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
