/*
 * Sets up a dialog window after InitializeComponent builds its XAML content. The window is
 * fixed-size, has a 3D border, is centred on its owner and stays out of the taskbar.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for DemoWarningWnd.xaml
    /// </summary>
    public partial class DemoWarningWnd
    {
        public DemoWarningWnd()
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
