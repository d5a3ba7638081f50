/*
 * Drives the evaluation-period warning, building its text from a DemoWarning model and offering
 * two commands. Installing a licence delegates to the parent MainWndViewModel and closes the
 * warning only if the parent then reports itself genuine. Continuing the evaluation just closes
 * the warning and is enabled only while evaluation days remain. Both actions cast ParentViewModel
 * to MainWndViewModel, so it must be set to one before they run.
 */
using System;

using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class DemoWarningViewModel : WorkspaceViewModel
    {
        private RelayCommand _installLicenseCommand;
        private RelayCommand _continueEvaluationCommand;

        public DemoWarningViewModel(ref DemoWarning demoWarning)
        {
            if (demoWarning == null)
            {
                throw new ArgumentNullException("DemoWarning");
            }
            _demoWarning = demoWarning;
        }

        public string TitleName
        {
            get
            {
                return StringResource.ApplicationName;
            }
        }

        public string DemoWarningText
        {
            get
            {
                // A GlobalUtilities.Space separator follows every piece, including the Id, so the
                // result ends with a separator. With RemainingEvaluationDays 12 the text is part
                // 1, separator, "12", separator, part 2, separator, the Id, separator.
                string text = StringResource.DemoWarningTextPart1;
                text = text + GlobalUtilities.Space;
                text = text + _demoWarning.RemainingEvaluationDays.ToString();
                text = text + GlobalUtilities.Space;
                text = text + StringResource.DemoWarningTextPart2;
                text = text + GlobalUtilities.Space;
                text = text + _demoWarning.Id;
                text = text + GlobalUtilities.Space;
                return text;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;

                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;

                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public ICommand InstallLicenseCommand
        {
            get
            {
                if (_installLicenseCommand == null)
                {
                    // Each command is created on first access and the same instance is returned
                    // afterwards, so bindings always share one command object.
                    _installLicenseCommand = new RelayCommand(param => this.InstallLicense());
                }
                return _installLicenseCommand;
            }
        }

        public ICommand ContinueEvaluationCommand
        {
            get
            {
                if (_continueEvaluationCommand == null)
                {
                    _continueEvaluationCommand = new RelayCommand(param => this.ContinueEvaluation(), param => this.CanContinueEvaluation());
                }
                return _continueEvaluationCommand;
            }
        }

        public void InstallLicense()
        {
            ((MainWndViewModel)ParentViewModel).InstallLicenseCommand.Execute(null);
            // Genuineness is checked only after the parent's install command has run, so the
            // warning stays open when that command did not produce a valid licence.
            if (((MainWndViewModel)ParentViewModel).IsGenuine())
            {
                CloseCommand.Execute(null);
            }
        }

        public void ContinueEvaluation()
        {
            CloseCommand.Execute(null);
        }

        public bool CanContinueEvaluation()
        {
            // A count of 1 gives true; 0 or a negative count gives false, which disables
            // ContinueEvaluationCommand through its can-execute delegate.
            if (0 < _demoWarning.RemainingEvaluationDays)
            {
                return true;
            }
            return false;
        }

        private DemoWarning _demoWarning;
    }
}
