/*
 * Code-behind for the main window. It sets the window's placement and chrome at construction. It
 * rebuilds the firms submenu from MainWndViewModel each time that submenu opens, and calls the
 * view model's Exit when the window closes. Starting or stopping billing enables or disables the
 * bill-details control and moves focus to its item-code box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for MainWnd.xaml
    /// </summary>
    public partial class MainWnd : Window
    {
        public MainWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.CanMinimize;
            this.ShowInTaskbar = true;
        }

        /// <summary>
        /// Returns null when DataContext is empty or is not a MainWndViewModel.
        /// </summary>
        private Core.ViewModel.MainWndViewModel ViewModel() { return this.DataContext as Core.ViewModel.MainWndViewModel; }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void mainWnd_Closed(object sender, EventArgs e)
        {
            this.ViewModel().Exit();
        }
        
        private void firmsMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            this.UpdateFirmsMenuItem();
        }

        /// <summary>
        /// Clearing first and rebuilding on every opening keeps entries from piling up. It also
        /// means the list shows firms added or removed since the menu last opened.
        /// </summary>
        private void UpdateFirmsMenuItem()
        {
            //Remove All
            this.firmsMenuItem.Items.Clear();

            var firmIds = this.ViewModel().GetAllFirmIds();

            // With no firm ids the loop is skipped, and the menu holds only the separator and
            // Manage Firms.
            if (firmIds.Count() > 0)
            {
                Menu.FirmMenuItem firmMenuItem = null;
                foreach (var firmId in firmIds)
                {
                    firmMenuItem = new Menu.FirmMenuItem();
                    firmMenuItem.FirmId = firmId;
                    firmMenuItem.Header = this.ViewModel().GetFirmName(firmId);
                    // Every item shares ChangeFirmCommand and passes its own firm id as the
                    // parameter.
                    firmMenuItem.Command = this.ViewModel().ChangeFirmCommand;
                    firmMenuItem.CommandParameter = firmId;
                    // Only the item whose id equals the current user's LastUsedFirmId is checked.
                    // For example, with ids 1, 2, 3 and LastUsedFirmId 2, only the second item is
                    // checked. With no user or no last-used id, IsChecked keeps its default.
                    if (this.ViewModel().CurrentUser != null)
                    {
                        if(this.ViewModel().CurrentUser.LastUsedFirmId != null)
                            firmMenuItem.IsChecked = this.ViewModel().CurrentUser.LastUsedFirmId == firmMenuItem.FirmId ? true : false;
                    }

                    this.firmsMenuItem.Items.Add(firmMenuItem);
                }
            }

            // The separator and Manage Firms are appended on every rebuild, after any firm items.
            System.Windows.Controls.Separator separator = new System.Windows.Controls.Separator();
            this.firmsMenuItem.Items.Add(separator);
            {
                System.Windows.Controls.MenuItem manageFirmsMenuItem = new System.Windows.Controls.MenuItem();
                manageFirmsMenuItem.Header = "Manage Firms";
                manageFirmsMenuItem.Command = this.ViewModel().ManageFirmCommand;
                this.firmsMenuItem.Items.Add(manageFirmsMenuItem);
            } 
        }

        private void billDetailsUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void btnSales_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mainWnd_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void btnOk_Copy_Click(object sender, RoutedEventArgs e)
        {
            this.billDetailsUC.tbxEnteredItemCode.Focus();
        }

        private void btnStartStopBilling_Click(object sender, RoutedEventArgs e)
        {
            // If IsBilling is true the bill-details control is disabled. Otherwise it is enabled
            // only when a firm is loaded, and nothing changes if none is.
            if (this.ViewModel().IsBilling)
            {
                this.billDetailsUC.IsEnabled = false;
                this.billDetailsUC.tbxEnteredItemCode.Focus();
            }
            else
            {
                if(this.ViewModel().IsFirmLoaded==true)
                {
                    this.billDetailsUC.IsEnabled = true;
                    this.billDetailsUC.tbxEnteredItemCode.Focus();
                }
            }
        }
    }
}
