/*
 * Code-behind for a vendor details dialog that builds its XAML content, then forces a fixed-size
 * window centred on its owner and kept out of the taskbar.
 */
using BelraRix.StoreAssistant.UI.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View {
    /// <summary>
    /// Interaction logic for VendorDetailsWnd.xaml
    /// </summary>
    public partial class VendorDetailsWnd : Window {
        public VendorDetailsWnd() {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings() {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Centring is relative to the Owner window, so the caller should set Owner before
            // showing this dialog.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
    }
}
