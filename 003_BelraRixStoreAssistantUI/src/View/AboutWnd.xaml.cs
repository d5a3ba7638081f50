/*
 * Sets up the about window after its XAML loads, with a fixed size, a 3D border, centring on its
 * owner and no taskbar entry.
 */
using System.Windows;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class AboutWnd
    {
        public AboutWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these values override any set in the XAML.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
    }
}
