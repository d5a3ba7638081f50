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

        
        /// <summary>
        /// A PasswordBox can not be bound, so the passwords are handed to the view model here.
        /// Click is raised before the button's SaveCommand runs.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ChangePasswordViewModel viewModel = this.DataContext as ChangePasswordViewModel;
            viewModel.CurrentPassword = pbxPassword.Password;
            viewModel.NewPassword = pbxPassword_Copy.Password;
            viewModel.ConfirmPassword = pbxPassword_Copy1.Password;
        }
    }
}
