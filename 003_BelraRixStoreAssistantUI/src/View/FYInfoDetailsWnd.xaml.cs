/*
 * Sets up a fixed-size dialog. After InitializeComponent, the window gets a 3D border, no
 * resizing, a place centered over its owner and no taskbar button. Its Loaded handler does no
 * work.
 */
using System.Windows;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for FYInfoDetailsWnd.xaml
    /// </summary>
    public partial class FYInfoDetailsWnd : Window
    {
        public FYInfoDetailsWnd()
        {
            this.InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
