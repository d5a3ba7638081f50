/*
 * Shows lots from a LotListViewModel in a modal window. The code-behind sets the window chrome,
 * toggles a search expander, numbers rows as they load and disables FYLotCollection rows, and
 * sends a double-clicked row to the view model's edit command.
 */
using BelraRix.StoreAssistant.Core.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.BLL;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for LotListWnd.xaml
    /// </summary>
    public partial class LotListWnd : Window
    {
        public LotListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;

            this.ResizeMode = ResizeMode.NoResize;

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.ShowInTaskbar = false;

        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private LotListViewModel ViewModel()
        {
            return this.DataContext as LotListViewModel;
        }

        private void lotListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click edits only when the pointer is over the selected row, and the command
            // receives every selected row. Marking the event handled stops further double-click
            // processing.
            if (lotListDataGrid.SelectedIndex >= 0 && lotListDataGrid.SelectedIndex < lotListDataGrid.Items.Count)
            {
                var row = lotListDataGrid.ItemContainerGenerator.ContainerFromItem(lotListDataGrid.SelectedItem) as UIElement;
                if (row != null && row.IsMouseOver)
                {
                    e.Handled = true;
                    ViewModel().EditLotCommand.Execute(lotListDataGrid.SelectedItems);
                }
            }

        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The button only shows or hides the expander; no search is run here.
            expander.IsExpanded = !expander.IsExpanded;
        }

        private void lotListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void lotListDataGrid_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
        }

        private void lotListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row gets header 1.
            e.Row.Header = e.Row.GetIndex() + 1;
            // Rows are matched by the runtime type's short name, so a derived type with a
            // different name is not disabled.
            if(e.Row.Item.GetType().Name.Equals("FYLotCollection"))
            {
                e.Row.IsEnabled = false;
            }
        } 

    }
}
