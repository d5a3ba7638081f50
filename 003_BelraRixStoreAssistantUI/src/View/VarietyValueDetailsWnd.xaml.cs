/*
 * Code-behind for a window that, once its XAML content is built, has a three-D border and no
 * resizing, and opens centered over its owner without a taskbar entry.
 */
using System.Windows;
using BelraRix.StoreAssistant.Core;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for VarietyValueDetailsWnd
    /// </summary>
    public partial class VarietyValueDetailsWnd : Window
    {
        #region Constructor/Destructor Region
        public VarietyValueDetailsWnd()
        {
            InitializeComponent();

            // Called after InitializeComponent so these values are applied after any the markup
            // sets.
            this.PreLoadingSettings();
        }
        #endregion

        #region Private Methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
        #endregion
    }
}
