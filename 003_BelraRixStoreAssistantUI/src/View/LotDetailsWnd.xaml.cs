/*
 * Edits one lot in a modal dialog, working through the LotViewModel held in the DataContext. Event
 * handlers keep the controls consistent: the date picker is copied into a text box, the
 * special-incentive radio buttons enable or zero the flat and gross boxes, and the entered
 * quantity is passed to the view model. When the DataContext changes, the no-variety warning is
 * shown or hidden and the variety grid's columns are rebuilt from the view model's feature list.
 * Double-clicking a grid row passes the selected rows to the view model's edit command.
 */
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for LotDetailsWnd.xaml
    /// </summary>
    public partial class LotDetailsWnd : Window
    {
        public LotDetailsWnd()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so these window settings override any values
            // set in the XAML.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        private void dpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the picker is cleared (no selected date), the text box is emptied instead of
            // formatted.
            tbxdate.Text = dpStartDate.SelectedDate.HasValue ? dpStartDate.SelectedDate.Value.ToStringInDDMMYYYYFormat() : string.Empty;
        }

        /// <summary>
        /// Returns null when the DataContext is unset or is not a LotViewModel.
        /// UpdateColumnStructure checks for null; the other handlers expect a view model to be
        /// present.
        /// </summary>
        private LotViewModel ViewModel()
        {
            return this.DataContext as LotViewModel;
        }

        private void tbxCode_LostFocus(object sender, RoutedEventArgs e)
        {
            // btnOk_Click makes the same call, so HandleQuaniityEnteredEvent may run more than
            // once for one edit.
            // The typed quantity is handed to the view model first, as the binding's own
            // LostFocus update may come after this handler.
            tbxCode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            ViewModel().HandleQuaniityEnteredEvent();
        }


        /// <summary>
        /// Choosing Yes enables both incentive-type buttons. It enables only the box for the type
        /// already checked; if neither type is checked, both boxes stay as they were.
        /// </summary>
        private void rbIsSpecialYes_Checked(object sender, RoutedEventArgs e)
        {
            rbSpecialFlat.IsEnabled = true;
            rbSpecialGross.IsEnabled = true;

            if (rbSpecialFlat.IsChecked == true)
            {
                tbxFlatIncentiveAmount.IsEnabled = true;
            }
            else if (rbSpecialGross.IsChecked == true)
            {
                tbxGrossIncentiveRate.IsEnabled = true;
            }
        }

        /// <summary>
        /// Choosing No disables both incentive types and resets both boxes to "0", replacing any
        /// value typed earlier.
        /// </summary>
        private void rbIsSpecialNo_Checked(object sender, RoutedEventArgs e)
        {
            rbSpecialFlat.IsEnabled = false;
            tbxFlatIncentiveAmount.IsEnabled = false;
            tbxFlatIncentiveAmount.Text = "0";

            rbSpecialGross.IsEnabled = false;
            tbxGrossIncentiveRate.IsEnabled = false;
            tbxGrossIncentiveRate.Text = "0";


        }

        /// <summary>
        /// If the lot is marked special, only the flat amount is editable and the gross rate is
        /// reset to "0". Otherwise both boxes are disabled and zeroed.
        /// </summary>
        private void rbSpecialFlat_Checked(object sender, RoutedEventArgs e)
        {
            if (rbIsSpecialYes.IsChecked.Value)
            {
                tbxFlatIncentiveAmount.IsEnabled = true;
                tbxGrossIncentiveRate.IsEnabled = false;
                tbxGrossIncentiveRate.Text = "0";
            }

            else
            {
                tbxFlatIncentiveAmount.IsEnabled = false;
                tbxGrossIncentiveRate.IsEnabled = false;
                tbxGrossIncentiveRate.Text = "0";
                tbxFlatIncentiveAmount.Text = "0";
            }
        }

        /// <summary>
        /// Works like rbSpecialFlat_Checked but for the gross rate. It enables the rate box and
        /// zeroes the flat amount, or disables and zeroes both when Yes is not checked.
        /// </summary>
        private void rbSpecialGross_Checked(object sender, RoutedEventArgs e)
        {
            if (rbIsSpecialYes.IsChecked.Value)
            {
                tbxGrossIncentiveRate.IsEnabled = true;
                tbxFlatIncentiveAmount.IsEnabled = false;
                tbxFlatIncentiveAmount.Text = "0";
            }
            else
            {
                tbxFlatIncentiveAmount.IsEnabled = false;
                tbxGrossIncentiveRate.IsEnabled = false;
                tbxGrossIncentiveRate.Text = "0";
                tbxFlatIncentiveAmount.Text = "0";
            }


        }

        /// <summary>
        /// The warning is hidden only when a view model is present and reports
        /// CanDistributeVarieties. Hidden, unlike Collapsed, keeps the warning's layout space.
        /// </summary>
        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (ViewModel().CanDistributeVarieties)
                {
                    tbxNoVarietyWarning.Visibility = Visibility.Hidden;
                }
                else
                {
                    tbxNoVarietyWarning.Visibility = Visibility.Visible;
                }
            }
            else
            { 
                tbxNoVarietyWarning.Visibility = Visibility.Visible;
            }          
            // The columns depend on the current item's variety features, so they are rebuilt for
            // every new DataContext.
            UpdateColumnStructure();
        }

        /// <summary>
        /// Rebuilds every column from the item's variety features: each feature's column shows
        /// the variety row's value of that feature. With no view model (the DataContext cleared)
        /// the grid is left empty.
        /// </summary>
        private void UpdateColumnStructure()
        {
            varietyDistributionDataGrid.Columns.Clear();
            if (ViewModel() == null)
            {
                varietyDistributionDataGrid.ItemsSource = null;
                return;
            }
            var varityFeatureList = ViewModel().GetVarietyFeatureList();
            varietyDistributionDataGrid.ItemsSource = ViewModel().VarietyDistributionList;
            if (varityFeatureList != null)
            {
                for (int i = 0; i < varityFeatureList.Count; i++)
                {
                    var column = new DataGridTextColumn();
                    column.Header = varityFeatureList[i].VarietyFeatureName;
                    column.IsReadOnly = true;
                    // For example, a feature with id 5 gives the path "[5].VarietyValueName", so
                    // each row must expose an indexer keyed by feature id.
                    column.Binding = new System.Windows.Data.Binding("[" + varityFeatureList[i].VarietyFeatureId + "].VarietyValueName");
                    varietyDistributionDataGrid.Columns.Add(column);
                }
            }
            // The quantity column always comes last and is added even when the feature list is
            // null.
            var quantityColumn = new DataGridTextColumn();
            quantityColumn.Header = "Quantity";
            quantityColumn.IsReadOnly = true;
            quantityColumn.Binding = new System.Windows.Data.Binding("QuantityOrdered");
            varietyDistributionDataGrid.Columns.Add(quantityColumn);
            varietyDistributionDataGrid.UpdateLayout();
        }

        /// <summary>
        /// A double-click runs the edit command only while the pointer is over the selected row's
        /// container. Clicks on headers or empty grid space do nothing. The command receives the
        /// whole SelectedItems list.
        /// </summary>
        private void varietyDistributionDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (varietyDistributionDataGrid.SelectedIndex >= 0 && varietyDistributionDataGrid.SelectedIndex < varietyDistributionDataGrid.Items.Count)
            {
                var row = varietyDistributionDataGrid.ItemContainerGenerator.ContainerFromItem(varietyDistributionDataGrid.SelectedItem) as UIElement;
                if (row != null && row.IsMouseOver)
                {
                    e.Handled = true;
                    ViewModel().EditItemVarietyDistributionCommand.Execute(varietyDistributionDataGrid.SelectedItems);
                }
            }
        }

        private void varietyDistributionDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {

        }



        private void btnChange_Copy_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // This passes the quantity on without first pushing tbxCode's binding, unlike
            // tbxCode_LostFocus.
            ViewModel().HandleQuaniityEnteredEvent();
        }

    }
}
