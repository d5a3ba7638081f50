/*
 * Code-behind for a details window that fixes its own chrome as soon as its markup has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BelraRix.StoreAssistant.UI.View
{
    public partial class VarietyFeatureDetailsWnd
    {
        #region Constructor
        public VarietyFeatureDetailsWnd()
        {
            InitializeComponent();

            PreLoadingSettings();
        }

        #endregion

        #region Private Methods
        private void PreLoadingSettings()
        {
            // These settings run after InitializeComponent, so they override any matching values
            // set in the XAML. The window is fixed-size, opens centred on its owner and has no
            // taskbar entry.
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
        #endregion
    }
}
