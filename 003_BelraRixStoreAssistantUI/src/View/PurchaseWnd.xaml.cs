using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.UI.Control;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for PurchaseWnd.xaml
    /// </summary>
    public partial class PurchaseWnd : Window
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PurchaseWnd class. 
        /// Default Constructor
        /// </summary>
        public PurchaseWnd()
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
            // With no taskbar button, the window is reached only through its owner.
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
        /// It is used to return the StaffListViewModel containged in DataContext.
        /// </summary>
        /// <returns>Returs the StaffListViewModel containged in DataContext.</returns>
        private StaffListViewModel ViewModel()
        {
            // Returns null when DataContext is unset or is not a StaffListViewModel, so callers
            // must check before use.
            return this.DataContext as StaffListViewModel;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// EventHandler for the btnSearch.Click event.
        /// It sets the isEpand value according to the value. 
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param> 
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the filter panel between open and closed, so the same button both
            // shows and hides the filter.
            this.expander.IsExpanded = !this.expander.IsExpanded;
        }       

        /// <summary>
        /// EventHandler for the purchaseListDataGrid.MouseDoubleClick event.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">MouseButtonsEventArgs object containing event details.</param>
        private void dayWiseSalesListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// It is used to set Index of Rows indataGrid manually.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">DataGridRowEventArgs object containing event details.</param>
        private void purchaseListDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1 and the tenth shows 10. The header
            // follows the row's position, not its item, and is set again whenever a row container
            // is loaded or reused.
            e.Row.Header = (e.Row.GetIndex() + 1);
        }

        #endregion

    }
}
