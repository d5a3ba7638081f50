/*
 * Abstract base for workspace view models. It provides a close request through CloseCommand and
 * RequestClose, a parent link, and progress dialog helpers built around one progress model and a
 * public AdvBackgroundWorker field that derived classes create and run. ShowProgress closes any
 * open dialog before opening a new one over the same progress instance. UpdateProgress refreshes
 * that dialog and CloseProgress runs its close command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.LicenseManager.Globals;
using BelraRix.StoreAssistant.LicenseManager.Reader;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        #region Fields

        MessageBoxInvoker _messageBoxInvoker = new MessageBoxInvoker();
        RelayCommand _closeCommand;
        protected ProgressViewModel     progressViewModel;
        /// <summary>
        /// One instance per workspace. It is passed by ref to each new ProgressViewModel, so
        /// derived classes write Indicator and Text here and the dialog reads them.
        /// </summary>
        protected Model.Progress      progress        = new Model.Progress();

        #endregion // Fields
        /// <summary>
        /// NotDefined is the first member, so it is the default value of BkWorkerOperationStatus.
        /// </summary>
        public enum BackgroundWorkerOperationStatus
        {
            NotDefined,
            Succeded,
            Falied
        }
        #region Constructor

        protected WorkspaceViewModel()
        {
            StateChanged = false;
        }

        #endregion // Constructor

        /// <summary>
        /// Derived classes resolve context such as the firm or user by the runtime type of this
        /// parent. It is null until a caller sets it.
        /// </summary>
        public WorkspaceViewModel ParentViewModel { get; set; }
        /// <summary>
        /// Gets/sets wheter this page is in the 'dirty' state,
        /// meaning the user has changed data within it.
        /// </summary>
        public bool StateChanged { get; set; }
        public String       BillNumber
        {
            get { return StringResource.BillNumber; }
        }
        
        public Dispatcher ProgressDialogDispatcher { get; set; }
        /// <summary>
        /// A field rather than a property, so derived classes can pass it by ref, as the incentive
        /// view model does with its repository call.
        /// </summary>
        public AdvBackgroundWorker BackgroundWorker;
        public BackgroundWorkerOperationStatus BkWorkerOperationStatus { get; set; }
       
        #region RequestClose [event]

        /// <summary>
        /// Raised when this workspace should be removed from the UI.
        /// </summary>
        public event EventHandler RequestClose;

        #endregion // RequestClose [event]

        #region CloseCommand

        /// <summary>
        /// Returns the command that, when invoked, attempts
        /// to remove this workspace from the user interface.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new RelayCommand(param => this.OnRequestClose());

                return _closeCommand;
            }
        }

        #endregion // CloseCommand

        #region Private Helpers

        void OnRequestClose()
        {
            // Copying the delegate to a local first means the null check and the call see the same
            // handler list.
            EventHandler handler = this.RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// A direct cast, which throws InvalidCastException when the object is not a T.
        /// </summary>
        public static T Cast<T>(object o)
        {
            return (T)o;
        }
        /// <summary>
        /// Closes any dialog still open from an earlier run before opening a new one.
        /// </summary>
        protected void ShowProgress(WorkspaceViewModel parent)
        {
            if (progressViewModel != null)
            {
                CloseProgress();
            }
            progressViewModel       = new ProgressViewModel(ref progress);
            progressViewModel.ParentViewModel = parent;
            NavigationActions.ShowProgressDialog(progressViewModel);
        }
        /// <summary>
        /// Requires ShowProgress to have created progressViewModel.
        /// </summary>
        protected void UpdateProgress()
        {
            progressViewModel.OnPropertyChanged("IndicatorText");
            progressViewModel.OnPropertyChanged("Text");
        }
        /// <summary>
        /// Leaves the field set after closing; the next ShowProgress replaces it.
        /// </summary>
        protected void CloseProgress()
        {
            if (progressViewModel != null)
            {
                progressViewModel.CloseCommand.Execute(null);
            }
        }
        /// <summary>
        /// Does nothing by default. Derived classes override it to stop their worker.
        /// </summary>
        public virtual void CancelProgress()
        {
        }
        #endregion
    }
}
