/*
 * Runs the bill entry screen. The discount and extra charge check boxes turn their flat and gross
 * radios and amount boxes on or off. Item codes entered with Enter or by leaving the box, and row
 * edits in the item grid, go to the BillViewModel held in DataContext. The check box, radio and
 * IsEnabledChanged handlers share the job of choosing which amount box of each pair is enabled.
 * Focus is sent back to the item code box after grid selection, on F1 and on enable changes, and
 * the grid numbers its rows and sets whether Rate is editable as rows load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI
{
    public partial class BillDetailsUC : UserControl
    {
        public BillDetailsUC()
        {
            InitializeComponent();
            DataContextChanged += billDetailsUC_DataContextChanged;

            // This runs after InitializeComponent because the named controls exist only once the
            // XAML is loaded. Every discount and extra charge input starts disabled until its
            // check box is checked.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            rbDiscountFlat.IsEnabled = false;
            rbDiscountGross.IsEnabled = false;
            tbxFlatDiscountAmount.IsEnabled = false;
            tbxGrossDiscountRate.IsEnabled = false;

            rbExtraChargeFlat.IsEnabled = false;
            rbExtraChargeGross.IsEnabled = false;
            tbxFlatExtraChargeAmount.IsEnabled = false;
            tbxGrossExtraChargeRate.IsEnabled = false;
        }

        /// <summary>
        /// This returns null when DataContext is not a BillViewModel. The callers use the result
        /// directly, so a BillViewModel must be set before a code is entered or a row edited.
        /// </summary>
        private BillViewModel ViewModel()
        {
            return DataContext as BillViewModel;
        }

        private void billDetailsUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BillViewModel newValue = e.NewValue as BillViewModel;
        }

        private void cbDiscounted_Checked(object sender, RoutedEventArgs e)
        {
            // Enabling rbDiscountFlat first fires rbDiscountFlat_IsEnabledChanged, which enables
            // the flat amount box unless gross is checked. The IsChecked test below then decides,
            // so this order matters. If neither radio is checked, the flat box stays enabled.
            rbDiscountFlat.IsEnabled = true;
            rbDiscountGross.IsEnabled = true;
            // IsChecked.Value needs two-state radios, since it throws when IsChecked is null.
            if (rbDiscountFlat.IsChecked.Value)
            {
                tbxFlatDiscountAmount.IsEnabled = true;
                tbxGrossDiscountRate.IsEnabled = false;
            }
            else if (rbDiscountGross.IsChecked.Value)
            {
                tbxGrossDiscountRate.IsEnabled = true;
                tbxFlatDiscountAmount.IsEnabled = false;
            }
        }

        /// <summary>
        /// This pairs with rbDiscountGross_Unchecked: switching from gross to flat enables the flat
        /// box here and disables the gross box there.
        /// </summary>
        private void rbDiscountFlat_Checked(object sender, RoutedEventArgs e)
        {
            tbxFlatDiscountAmount.IsEnabled = true;
        }

        private void rbDiscountGross_Checked(object sender, RoutedEventArgs e)
        {
            tbxGrossDiscountRate.IsEnabled = true;
        }

        private void cbDiscounted_Unchecked(object sender, RoutedEventArgs e)
        {
            rbDiscountFlat.IsEnabled = false;
            rbDiscountGross.IsEnabled = false;
            tbxFlatDiscountAmount.IsEnabled = false;
            tbxGrossDiscountRate.IsEnabled = false;
        }

        private void dpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the picker leaves tbxdate unchanged. A picked date is written day first,
            // then month, then year, by ToStringInDDMMYYYYFormat.
            if (dpStartDate.SelectedDate.HasValue)
            {
                tbxdate.Text = dpStartDate.SelectedDate.Value.ToStringInDDMMYYYYFormat();
                // The date box sends its text on losing focus; a picked date is sent at once.
                tbxdate.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        private void rbDiscountFlat_Unchecked(object sender, RoutedEventArgs e)
        {
            tbxFlatDiscountAmount.IsEnabled = false;
        }

        private void rbDiscountGross_Unchecked(object sender, RoutedEventArgs e)
        {
            tbxGrossDiscountRate.IsEnabled = false;
        }

        /// <summary>
        /// Only the Flat radio has this handler. Enabled makes the flat amount editable unless the
        /// gross radio is checked, in which case the gross rate is; disabled means the gross rate
        /// is.
        /// </summary>
        private void rbDiscountFlat_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (cbDiscounted.IsChecked.Value)
                {
                    tbxFlatDiscountAmount.IsEnabled = !rbDiscountGross.IsChecked.Value;
                    tbxGrossDiscountRate.IsEnabled = rbDiscountGross.IsChecked.Value;
                }
                else
                {
                    tbxFlatDiscountAmount.IsEnabled = false;
                    tbxGrossDiscountRate.IsEnabled = false;
                }
            }
            else
            {
                // This is also reached from cbDiscounted_Unchecked, where the check box already
                // reads false, so both boxes end up disabled.
                if (cbDiscounted.IsChecked.Value)
                {
                    tbxGrossDiscountRate.IsEnabled = true;
                    tbxFlatDiscountAmount.IsEnabled = false;
                }
                else
                {
                    tbxFlatDiscountAmount.IsEnabled = false;
                    tbxGrossDiscountRate.IsEnabled = false;
                }
            }
        }

        private void billItemListDataGrid_InitializingNewItem(object sender, System.Windows.Controls.InitializingNewItemEventArgs e)
        {

        }

        private void tbxEnteredItemCode_LostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel().OnItemCodeEntered();
        }

        private void billItemListDataGrid_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {

        }

        private void billItemListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // This skips the case with no selection, where SelectedIndex is -1.
            if (billItemListDataGrid.SelectedIndex >= 0 && billItemListDataGrid.SelectedIndex < billItemListDataGrid.Items.Count)
            {
                // ContainerFromItem gives null when the selected row has no generated container,
                // such as a row scrolled out under virtualization, and then the event is left
                // unhandled.
                UIElement el = (UIElement)billItemListDataGrid.ItemContainerGenerator.
                                    ContainerFromItem(billItemListDataGrid.SelectedItem);

                if (el != null && el.IsMouseOver)
                {
                    // A double click over the selected row is marked handled here; double clicks
                    // elsewhere in the grid pass on unhandled.
                    e.Handled = true;
                }
            }
        }

        private void billItemListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // Row headers show 1-based numbers: the row at index 0 shows 1, and index 4 shows 5.
            e.Row.Header = e.Row.GetIndex() + 1;

            // Whether Rate is editable is read again from GlobalUtilities on every row load, so a
            // changed setting applies as rows load. The loop stops at the first column whose
            // header text is exactly Rate.
            foreach (System.Windows.Controls.DataGridColumn column in this.billItemListDataGrid.Columns)
            {
                if (column.Header.ToString().Equals("Rate"))
                {
                    if (GlobalUtilities.IsEditableSellingPrice())
                    {
                        column.IsReadOnly = false;
                        break;
                    }
                    else
                    {
                        column.IsReadOnly = true;
                        break;
                    }
                }
            }
        }

        private void tbxEnteredItemCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter sends the code without waiting for focus to leave. The key is not marked
            // handled, and leaving the box afterwards calls OnItemCodeEntered again through the
            // LostFocus handler.
            if (e.Key == Key.Return)
            {
                ViewModel().OnItemCodeEntered();
            }
        }

        private void billItemListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!tbxEnteredItemCode.IsFocused)
            {
                // Moving focus back to the code box after a row is picked lets the next code be
                // typed without clicking the box.
                tbxEnteredItemCode.Focus();
            }
        }

        private void tbxCode_Copy2_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void tbxFlatDiscountAmount_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void checkBox2_Checked(object sender, RoutedEventArgs e)
        {

        }


        private void rbExtraChargeFlat_Checked(object sender, RoutedEventArgs e)
        {
            tbxFlatExtraChargeAmount.IsEnabled = true;
        }

        private void rbExtraChargeGross_Checked(object sender, RoutedEventArgs e)
        {
            tbxGrossExtraChargeRate.IsEnabled = true;
        }

        private void cbExtraChargeAdded_Checked(object sender, RoutedEventArgs e)
        {
            // If neither radio is checked, this method itself enables no amount box; only the
            // radio Checked handlers or the IsEnabledChanged handler do.
            rbExtraChargeFlat.IsEnabled = true;
            rbExtraChargeGross.IsEnabled = true;
            if (rbExtraChargeFlat.IsChecked.Value)
            {
                tbxFlatExtraChargeAmount.IsEnabled = true;
                tbxGrossExtraChargeRate.IsEnabled = false;
            }
            else if (rbExtraChargeGross.IsChecked.Value)
            {
                tbxGrossExtraChargeRate.IsEnabled = true;
                tbxFlatExtraChargeAmount.IsEnabled = false;
            }
        }

        private void cbExtraChargeAdded_Unchecked(object sender, RoutedEventArgs e)
        {
            rbExtraChargeFlat.IsEnabled = false;
            rbExtraChargeGross.IsEnabled = false;
            tbxFlatExtraChargeAmount.IsEnabled = false;
            tbxGrossExtraChargeRate.IsEnabled = false;
        }

        private void rbExtraChargeFlat_Unchecked(object sender, RoutedEventArgs e)
        {
            tbxFlatExtraChargeAmount.IsEnabled = false;
        }

        private void rbExtraChargeGross_Unchecked(object sender, RoutedEventArgs e)
        {
            tbxGrossExtraChargeRate.IsEnabled = false;
        }

        private void rbExtraChargeFlat_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This uses the same rule as the discount flat radio. When enabled under a checked
            // box, the gross rate box is enabled only if the gross radio is checked, and the flat
            // box otherwise. When disabled under a checked box, the gross rate box is enabled.
            // With the box unchecked, both amount boxes are disabled.
            if ((bool)e.NewValue)
            {
                if (cbExtraChargeAdded.IsChecked.Value)
                {
                    tbxFlatExtraChargeAmount.IsEnabled = !rbExtraChargeGross.IsChecked.Value;
                    tbxGrossExtraChargeRate.IsEnabled = rbExtraChargeGross.IsChecked.Value;
                }
                else
                {
                    tbxFlatExtraChargeAmount.IsEnabled = false;
                    tbxGrossExtraChargeRate.IsEnabled = false;
                }
            }
            else
            {
                if (cbExtraChargeAdded.IsChecked.Value)
                {
                    tbxGrossExtraChargeRate.IsEnabled = true;
                    tbxFlatExtraChargeAmount.IsEnabled = false;
                }
                else
                {
                    tbxFlatExtraChargeAmount.IsEnabled = false;
                    tbxGrossExtraChargeRate.IsEnabled = false;
                }
            }
        }

        private void billItemListDataGrid_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
            // e.EditAction is not checked, so a cancelled row edit also reaches
            // OnItemQuantityUpdated. The item passed is null if the row does not hold a
            // BillItemDetail.
            ViewModel().OnItemQuantityUpdated(e.Row.Item as BillItemDetail);
        }

        private void billItemListDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 anywhere in the control returns to the code box, unless a child has already
            // marked the key handled.
            if (e.Key == Key.F1)
            {
                if (!tbxEnteredItemCode.IsFocused)
                {
                    tbxEnteredItemCode.Focus();
                }
            }
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsFocused is true only when the user control element itself holds focus, not one of
            // its children; only then is focus passed on to the code box.
            if (IsFocused)
            {
                tbxEnteredItemCode.Focus();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
