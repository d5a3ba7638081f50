/*
 * Code-behind for an item list window. The constructor sets fixed window chrome, the search button
 * opens or closes an expander, the grid numbers its rows from one, and a double-click on a data
 * row sends the grid's selection to the view model's EditItemCommand. The view model is read from
 * DataContext, so DataContext must be an ItemListViewModel before a row is double-clicked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ItemListWnd.xaml
    /// </summary>
    public partial class ItemListWnd : Window
    {
        #region Construction
        public ItemListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }
        #endregion
        
         #region UI Methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
        #endregion

        #region private methods
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// The `as` cast returns null when DataContext is any other type, and the double-click
        /// handler would then throw on the null.
        /// </summary>
        private ItemListViewModel ViewModel()
        {
            return this.DataContext as ItemListViewModel;
        }
        #endregion 

        private void itemListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so this range check stops clicks that
            // have no selection.
            if (itemListDataGrid.SelectedIndex >= 0 && itemListDataGrid.SelectedIndex < itemListDataGrid.Items.Count)
            {
                // ContainerFromItem can return null when the selected row has no generated
                // container, for example when it is scrolled out of view under virtualization.
                UIElement source = (UIElement)itemListDataGrid.ItemContainerGenerator.ContainerFromItem(itemListDataGrid.SelectedItem);
                // IsMouseOver lets only a click on the selected row's container through, so a
                // double-click on a header or on empty grid space is ignored.
                if (source != null && source.IsMouseOver)
                {
                    e.Handled = true;
                    // Passes the whole SelectedItems collection, so a multi-row selection reaches
                    // the command together.
                    this.ViewModel().EditItemCommand.Execute(itemListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }

        private void itemListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the row at index 0 shows 1 and the row at index 4 shows
            // 5.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        
    }
}
