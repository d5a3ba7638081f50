/*
 * Code-behind for a fixed-size bill details dialog: the constructor builds the XAML-defined
 * content and then applies its border style, sizing, placement and taskbar settings in code.
 */
using BelraRix.StoreAssistant.UI.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View {
    /// <summary>
    /// Interaction logic for BillDetailsWnd.xaml
    /// </summary>
    public partial class BillDetailsWnd : Window {
        public BillDetailsWnd() {
            InitializeComponent();
            // Runs after InitializeComponent, so these values replace any matching attributes set
            // in the XAML.
            PreLoadingSettings();
        }

        private void PreLoadingSettings() {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e) {

        }
    }
}
