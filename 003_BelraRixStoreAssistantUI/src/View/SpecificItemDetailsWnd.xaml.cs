/*
 * Fixed-size dialog window: after the XAML content loads, the constructor sets a 3D border,
 * disables resizing, centers it on its owner and keeps it out of the taskbar.
 */
using System.Windows;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class SpecificItemDetailsWnd : Window
    {
        public SpecificItemDetailsWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
    }
}
