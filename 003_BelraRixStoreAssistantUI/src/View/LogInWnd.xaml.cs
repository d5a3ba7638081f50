using System;
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.UI.Control;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for LogInWnd.xaml
    /// </summary>
    public partial class LogInWnd : Window
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LogInWnd class. 
        /// Default Constructor
        /// </summary>
        public LogInWnd()
        {
            // InitializeComponent must run first so the named elements exist, and so the window
            // settings below override any set in the XAML.
            this.InitializeComponent();
            this.PreLoadingSettings();
        }

        #endregion

        #region Methods

        /// <summary>
        /// It is used to initialize all the properties of the View.
        /// </summary>
        private void PreLoadingSettings()
        {
            // The title is read from CoreController.Instance when the window is built, so the
            // controller must be ready before this window is created.
            this.Title = CoreController.Instance.ApplicationName;
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            // CenterOwner places the window over its Owner, so the caller should set Owner before
            // showing it.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// It is used to return the LogOnCredentialsViewModel containged in DataContext.
        /// </summary>
        /// <returns>Returs the LogOnCredentialsViewModel containged in DataContext.</returns>
        private LogOnCredentialsViewModel ViewModel()
        {
            // Returns null when DataContext is unset or holds another type.
            return this.DataContext as LogOnCredentialsViewModel;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// EventHandler for the Loaded event.
        /// It sets the focus to the tbxUserName.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set in Loaded because the text box cannot take focus until it is in the
            // visual tree.
            this.tbxUserName.Focus();
        }

        /// <summary>
        /// EventHandler for the PasswordChanged event.
        /// A PasswordBox can not be bound, so the typed password is handed to the view model here.
        /// </summary>
        /// <param name="sender">Sender of the Event.</param>
        /// <param name="e">RoutedEventArgs object containing event details.</param>
        private void pbxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ViewModel().Password = this.pbxPassword.Password;
        }

        #endregion

    }
}
