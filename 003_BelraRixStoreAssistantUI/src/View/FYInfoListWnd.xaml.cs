/*
 * Code-behind for a window with a three-D border and no resizing, which opens centered over its
 * owner and stays off the taskbar. The constructor builds the XAML content and then applies these
 * settings.
 */
using System.Windows;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for FYInfoListWnd
    /// </summary>
    public partial class FYInfoListWnd : Window
    {
        #region Constructor/Destructor Region
        public FYInfoListWnd()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so these values are applied after any the markup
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

        private FYInfoListViewModel ViewModel()
        {
            // The as cast yields null instead of throwing when the DataContext is unset or of
            // another type.
            return (this.DataContext as FYInfoListViewModel);
        }
    }
}
