/*
 * A fixed-size list window whose code-behind only loads the XAML and applies window settings: no
 * resizing, centred on its owner, no taskbar entry.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for VarietyListWnd.xaml
    /// </summary>
    public partial class VarietyListWnd : Window
    {
        public VarietyListWnd()
        {
            InitializeComponent();
            PreLoadingSettings();

        }
        /// <summary>
        /// Runs after InitializeComponent, so these values take precedence over the same properties
        /// set in the XAML.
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

       
    }
}
