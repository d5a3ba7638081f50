using System;
using System.Runtime.CompilerServices;
using System.Windows;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.Core
{
    /// <summary>
    /// Starts and ends the program: creates the repositories and the main view model, shows the
    /// main view, logs the user on and loads the default firm (which runs the licence check).
    /// </summary>
    public class CoreController
    {
        #region Statics
        private static readonly CoreController _instance = new CoreController();

        /// <summary>
        /// The one controller of the program.
        /// </summary>
        public static CoreController Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Fields
        private bool _isStartedByApplication;
        #endregion

        #region Constructor
        private CoreController()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The navigation actions that open the program's windows, handed over by the start.
        /// </summary>
        public INavigationActions NavigationActions { get; private set; }

        public string ApplicationName
        {
            get { return StringResource.ApplicationName; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the program within the running WPF application, whose App implements the
        /// navigation actions.
        /// </summary>
        public void PerformStartup()
        {
            _isStartedByApplication = true;
            // The program ends through PerformShutdown alone: when the log-on fails, on Exit and
            // when the main window closes.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            PerformStartup(Application.Current as INavigationActions);
        }

        /// <summary>
        /// Starts the program with the given navigation actions.
        /// </summary>
        public void PerformStartup(INavigationActions navigationActions)
        {
            if (navigationActions == null)
            {
                throw new ArgumentNullException("navigationActions");
            }
            NavigationActions = navigationActions;

            DateTime installationDate = DateTime.MinValue;
            ReadInstallationDate(ref installationDate);

            // Only the user store is needed to log on; the others are made for the logged-on user.
            RepositoryManager repositoryManager = new RepositoryManager();
            repositoryManager.CreateRepositories(false);
            MainWndViewModel mainWndViewModel = new MainWndViewModel(ref repositoryManager);

            // The main window is shown first, so that it owns the log-on dialog and every dialog
            // after it.
            NavigationActions.ShowMainView(mainWndViewModel);
            if (mainWndViewModel.LogOn() != true)
            {
                PerformShutdown();
                return;
            }
            repositoryManager.CreateRepositories(true);
            mainWndViewModel.LoadDefaultFirm();
        }

        /// <summary>
        /// Saves the settings and ends the program.
        /// </summary>
        public void PerformShutdown()
        {
            Settings.Default.Save();
            if (_isStartedByApplication)
            {
                ShutdownApplication();
            }
        }

        /// <summary>
        /// Gives the date of the program's first start, which is written to the settings on that
        /// start.
        /// </summary>
        public void ReadInstallationDate(ref DateTime installationDate)
        {
            if (Settings.Default.InstallationDate == DateTime.MinValue)
            {
                Settings.Default.InstallationDate = DateTime.Now.NullifyTimeComponant();
                Settings.Default.Save();
            }
            installationDate = Settings.Default.InstallationDate;
        }

        /// <summary>
        /// Kept apart so that WPF is loaded only by a program that runs in WPF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownApplication()
        {
            Application.Current.Shutdown();
        }
        #endregion
    }
}
