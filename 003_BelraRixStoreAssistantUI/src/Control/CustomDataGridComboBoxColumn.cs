/*
 * Extends the WPF combo-box column so each combo box it builds, for display or for editing,
 * receives the column's own ItemsSource binding.
 */
using System.Windows.Controls;
using System.Windows;

namespace BelraRix.StoreAssistant.UI.Control
{
    public class CustomDataGridComboBoxColumn : System.Windows.Controls.DataGridComboBoxColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = base.GenerateEditingElement(cell, dataItem);
            // The binding is applied to both the editing element and the display element, so a
            // cell shows the same list whether or not it is being edited.
            CopyItemsSource(element);
            return element;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = base.GenerateElement(cell, dataItem);
            CopyItemsSource(element);
            return element;
        } 

        private void CopyItemsSource(FrameworkElement element)
        {
            // This copies the binding object rather than a list, so a binding path with no
            // explicit source resolves against each cell's own DataContext.
            System.Windows.Data.BindingOperations.SetBinding(element, ComboBox.ItemsSourceProperty,
                        System.Windows.Data.BindingOperations.GetBinding(this, ComboBox.ItemsSourceProperty));
        }

    }
}
