/*
 * A fixed-size stock alert window that opens centred on its owner with no taskbar entry. Its data
 * comes from a StockAlertViewModel set as DataContext, which ViewModel() returns as that type.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.UI.ViewModel;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.UI.Properties;
using BelraRix.StoreAssistant.UI;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for StockAlertWnd.xaml
    /// </summary>
    public partial class StockAlertWnd : Window
    {
        public StockAlertWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
            
        }

        /// <summary>
        /// Applied after InitializeComponent, so these settings override matching values in the
        /// XAML. Centring on the owner needs Owner to be set before the window is shown.
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private StockAlertViewModel ViewModel()
        {
            // Returns null when DataContext is unset or is not a StockAlertViewModel.
            return DataContext as StockAlertViewModel;
        }

       
    }
}
