using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.ViewModel;



namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ChangePasswordWnd.xaml
    /// </summary>
    public partial class ChangePasswordWnd : Window
    {
        #region Construction
        public ChangePasswordWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent so these settings replace XAML values.
            PreLoadingSettings();
        }
        #endregion
        
         #region UI Methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            // Centres only when Owner is set before showing.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }
        #endregion

        
    }
}
