using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for AdvanceLogInWnd.xaml
    /// </summary>
    public partial class AdvanceLogInWnd : Window
    {
        #region Init
        public AdvanceLogInWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        /// <summary>
        /// Load Window title and setting of window
        /// </summary>
        void PreLoadingSettings()
        {
            // Read once at construction; a later change to ApplicationName does not update the
            // title.
            Title = CoreController.Instance.ApplicationName;
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            // Centring on the owner needs Owner set before the window is shown.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Returns null when DataContext is unset or is not a LogOnCredentialsViewModel, so callers
        /// must check.
        /// </summary>
        private LogOnCredentialsViewModel ViewModel()
        {
            return DataContext as LogOnCredentialsViewModel;
        }
        #endregion

        #region Event publisher
      private void mainWnd_Loaded(object sender, RoutedEventArgs e)
      {

      }

        /// <summary>
        /// A PasswordBox can not be bound, so the typed password is handed to the view model here.
        /// </summary>
        private void pbxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ViewModel().Password = this.pbxPassword.Password;
        }
        #endregion

        #region Functions


        #endregion

    }
}
