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
            // Copies the chosen date into the text box in day-month-year form. SelectedDate must
            // hold a value here, since reading Value on an empty nullable throws.
            tbxFromDate.Text = dpFromDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        /// <summary>
        /// Handles the SelectedDateChanged event of the dpToDate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void dpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the from-date handler. A cleared picker leaves SelectedDate without a value,
            // and reading Value then throws.
            tbxToDate.Text = dpToDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
        }

        #endregion
    }
}
