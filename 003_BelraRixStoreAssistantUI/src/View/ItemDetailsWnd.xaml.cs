/*
 * Code-behind for a WPF item details dialog that sets the same fixed-size, owner-centered,
 * off-taskbar window style as the category dialog. The low-stock radio buttons enable or disable
 * the minimum quantity box, and choosing No also resets that box to "0".
 */
using System.Windows;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ItemDetailsWnd.xaml
    /// </summary>
    public partial class ItemDetailsWnd
    {
        #region Constructors

        public ItemDetailsWnd()
        {
            InitializeComponent();
            // Applied after InitializeComponent so these settings win over any values in the XAML.
            PreLoadingSettings();
        }

        #endregion

        #region Methods

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        #endregion

        #region EventHandlers

        private void rbLowStockAlertYes_Checked(object sender, RoutedEventArgs e)
        {
            tbxMinQtyForLowStockAlert.IsEnabled = true;
        }

        private void rbLowStockAlertNo_Checked(object sender, RoutedEventArgs e)
        {
            // Disabling the box blocks further edits, and writing "0" replaces any threshold typed
            // while the Yes option was selected.
            tbxMinQtyForLowStockAlert.IsEnabled = false;
            tbxMinQtyForLowStockAlert.Text = "0";
        }

        private void rbApplyIncentiveYes_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void rbApplyIncentiveNo_Checked(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
