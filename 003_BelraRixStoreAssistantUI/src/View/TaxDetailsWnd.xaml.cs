/*
 * Code-behind that gives the window a three-D border and a fixed size, centres it on its owner and
 * keeps it out of the taskbar.
 */
using System.Windows;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for TaxDetailsWnd.xaml
    /// </summary>
    public partial class TaxDetailsWnd : Window
    {
        public TaxDetailsWnd()
        {
            InitializeComponent();
            // Because it follows InitializeComponent, it wins over the same properties set in
            // XAML.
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
