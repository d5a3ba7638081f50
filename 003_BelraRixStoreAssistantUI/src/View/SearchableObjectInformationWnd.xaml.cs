/*
 * A fixed-size dialog that opens centred on its owner with no taskbar entry and puts keyboard
 * focus in its Id box.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for SearchableObjectInformationWnd.xaml
    /// </summary>
    public partial class SearchableObjectInformationWnd : Window
    {
        public SearchableObjectInformationWnd()
        {
            InitializeComponent();
            PreLoadingSettings();

            // Called after InitializeComponent, because the named box exists only once the XAML
            // has loaded.
            tbxId.Focus();

        }
        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
    }
}
