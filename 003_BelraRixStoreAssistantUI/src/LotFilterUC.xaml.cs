using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.UI
{
    /// <summary>
    /// Interaction logic for LotFilterUC.xaml
    /// </summary>
    public partial class LotFilterUC : UserControl
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="LotFilterUC"/> class.
        /// </summary>
        public LotFilterUC()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the SelectedDateChanged event of the dpFromDate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void dpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen date into the text box in day-month-year form, or empties the box
            // when the selection is cleared to null.
            tbxFromDate.Text = dpFromDate.SelectedDate.HasValue ? dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        /// <summary>
        /// Handles the SelectedDateChanged event of the dpToDate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the from-date handler.
            tbxToDate.Text = dpToDate.SelectedDate.HasValue ? dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        #endregion
    }
}
