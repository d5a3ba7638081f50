using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.UI.Control;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for BillListWnd.xaml
    /// </summary>
    public partial class BillListWnd : Window
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the BillListWnd class. 
        /// Default Constructor
        /// </summary>
        public BillListWnd()
        {
            // InitializeComponent must run first so the window settings below override any set in
            // the XAML.
            this.InitializeComponent();
            this.PreLoadingSettings();
        }
               
        #endregion

        #region Methods

        /// <summary>
        /// It is used to initialize all the properties of the View.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;

        }

        /// <summary>
        /// EventHandler for the Loaded event.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// It is used to return the BillListViewModel containged in DataContext.
        /// </summary>
        /// <returns>Returs the BillListViewModel containged in DataContext.</returns>
        private BillListViewModel ViewModel()
        {
            // Returns null when DataContext is unset or is not a BillListViewModel.
            return this.DataContext as BillListViewModel;
        }

        #endregion

        #region EventHandlers
        
        /// <summary>
        /// EventHandler for the billListDataGrid.MouseDoubleClick event.
        /// It calls ViewModel.EditBillCommand to edit the Bill of selectd order.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">MouseButtonsEventArgs object containing event details.</param>
        private void billListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Both bounds must hold before the
            // selected item is used.
            if (this.billListDataGrid.SelectedIndex >= 0 && this.billListDataGrid.SelectedIndex < this.billListDataGrid.Items.Count)
            {
                // ContainerFromItem returns null when no row has been generated for the item, for
                // example when it is scrolled out of a virtualized view.
                UIElement clickedUIElement = (UIElement)this.billListDataGrid.ItemContainerGenerator.ContainerFromItem(this.billListDataGrid.SelectedItem);
                // The mouse must be over the selected row, so a double-click on a header,
                // scrollbar or empty space opens nothing even while a row stays selected.
                if (clickedUIElement != null && clickedUIElement.IsMouseOver == true)
                {
                    // Marking the event handled stops it from bubbling further once it has been
                    // acted on.
                    e.Handled = true;
                    // The whole selection is passed, not just the clicked row. A DataContext that
                    // is not a BillListViewModel makes ViewModel() return null and this line
                    // throw.
                    this.ViewModel().EditBillCommand.Execute(this.billListDataGrid.SelectedItems);
                }
            }
        }     

        /// <summary>
        /// EventHandler for the btnDelete.Click event.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void BtnDeleteClick(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// EventHandler for a Button.Click event.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
        }
        
        /// <summary>
        /// EventHandler for the btnSearch.Click event.
        /// It sets the isEpand value according to the value. 
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param> 
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the filter panel between open and closed.
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }

        /// <summary>
        /// EventHandler for the btnPrint.Click event.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// It is used to set Index of Rows indataGrid manually.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">DataGridRowEventArgs object containing event details.</param>
        private void billListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1. The header tracks position, not
            // the bill, and is set again whenever a row container is loaded or reused.
            e.Row.Header = (e.Row.GetIndex() + 1);
        }


        #endregion
    }
}
