#region <<USING DIRECTIVES>>

using System.CodeDom.Compiler;

#endregion
namespace BelraRix.StoreAssistant.UI.View
{
    #region <<USING DIRECTIVES>>

    using System;
    using System.Windows;
    using System.Windows.Input;
    using Core.ViewModel;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// class defines the Tax list window
    /// </summary>
    [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class TaxListWnd : Window
    {
        public TaxListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        /// <summary>
        /// method loads the default settings when the screen is loaded
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// handles double click event on data grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void taxListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (taxListDataGrid.SelectedIndex >= 0 && taxListDataGrid.SelectedIndex < taxListDataGrid.Items.Count)
            {
                var row = (UIElement) taxListDataGrid.ItemContainerGenerator.ContainerFromItem
                                          (taxListDataGrid.SelectedItem);

                if ((row != null) && (row.IsMouseOver))
                {
                    e.Handled = true;
                    ViewModel().EditTaxCommand.Execute(taxListDataGrid.SelectedItems);
                }
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// method handles the row auto numbering 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void taxListDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex() + 1;            
        }

        /// <summary>
        /// method returns the view model object
        /// </summary>
        /// <returns></returns>
        private TaxListViewModel ViewModel()
        {
            return DataContext as TaxListViewModel;
        }      
    }
}
