/*
 * Presents one progress model to a progress dialog. Text and indicator text are read straight from
 * the model object. Text can also be set, with trimming and a change notification. The cancel
 * command passes the request to the parent view model's CancelProgress. The model is the same
 * object the caller holds, so whatever the caller writes into it is what this view model shows.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Helper;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class ProgressViewModel : WorkspaceViewModel
    {
        #region Fields

        private RelayCommand _cancelCommand;
        private Model.Progress _progress;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Rejects null at once, so every property below can read the model without checks; the
        /// stored reference is the caller's own object, not a copy.
        /// </summary>
        public ProgressViewModel(ref Model.Progress progress)
        {
            if (progress == null) throw new ArgumentNullException("progress");

            _progress = progress;
        }

        #endregion

        #region Properties

        public Model.Progress Progress
        {
            get
            {
                return _progress;
            }

            set
            {
                _progress = value;
            }
        }

        public string Text
        {
            get
            {
                return _progress.Text;
            }

            set
            {
                // The comparison uses the untrimmed value. For example, " Saving" against a stored
                // "Saving" is not equal, so "Saving" is stored again and the notification is
                // raised anyway.
                if (value == _progress.Text)
                    return;
                
                _progress.Text = value.Trim();
                base.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Read-only, and this class raises no change notification for it; the dialog only sees a
        /// new value when something else announces the change.
        /// </summary>
        public string IndicatorText
        {
            get
            {
                return _progress.IndicatorText;
            }
        }

        #endregion

        #region Commands

        public ICommand CancelCommand
        {
            get
            {
                // Created on first read and reused afterwards; its can-execute check, CanCancel,
                // returns true, so the command is always enabled.
                if (_cancelCommand == null)
                    _cancelCommand = new RelayCommand(param => this.Cancel(), param => this.CanCancel());

                return _cancelCommand;
            }
        }

        #endregion

        #region Private Helpers
        public void Cancel()
        {
            // A dialog with no parent ignores Cancel, and so does one whose worker can't be
            // cancelled, as for deletes, where CancelAsync would throw. Otherwise the parent's
            // CancelProgress decides what stopping means.
            if (ParentViewModel != null && (ParentViewModel.BackgroundWorker == null || ParentViewModel.BackgroundWorker.WorkerSupportsCancellation))
                ParentViewModel.CancelProgress();
        }

        private bool CanCancel()
        {
            bool canUpdate = true;
            return canUpdate;
        }

        #endregion

        #region OnDispose

        protected override void OnDispose()
        {

        }

        #endregion
    }
}
