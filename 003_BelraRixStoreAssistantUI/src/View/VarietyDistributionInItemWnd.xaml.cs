/*
 * Configures a dialog-style window that cannot be resized, opens centered on its owner and stays
 * out of the taskbar, and reads its data context as a VarietyDistributionInItemViewModel.
 */
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for VarietyDistributionInItemWnd.xaml
    /// </summary>
    public partial class VarietyDistributionInItemWnd
    {
        public VarietyDistributionInItemWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these settings override any values the XAML gives
            // the same properties.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            // Centering needs Owner set before the window is shown; without an owner, WPF places
            // the window as if startup location were Manual.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private VarietyDistributionInItemViewModel ViewModel()
        {
            // Yields null when DataContext is unset or holds another type, so callers must check
            // before use.
            return DataContext as VarietyDistributionInItemViewModel;
        }

        private void varietyDistributionInItemDataGrid_SelectionChanged(
            object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void vendorListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

    }
}
