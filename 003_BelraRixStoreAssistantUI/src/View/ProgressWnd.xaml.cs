/*
 * Window code-behind with no logic of its own: after the XAML content loads, it fixes the border,
 * blocks resizing, centres on the owner and hides from the taskbar.
 */
using System.Windows;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ProgressWnd.xaml
    /// </summary>
    public partial class ProgressWnd : Window
    {
        public ProgressWnd()
        {
            InitializeComponent();
            // Set in code after InitializeComponent, so the XAML cannot change them.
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
