using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the staff details dialog. It adds a new staff member of the current firm or
    /// updates an existing one, together with the staff member's incentive rate for the current
    /// financial year. The rates of the other years of a new staff member are added by the staff
    /// list once the dialog has saved.
    /// </summary>
    public class StaffViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Staff _staff;
        private IncentiveRate _incentiveRate;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's staff itself, so a saved new staff member carries its id
        /// back to the caller; a new staff member comes with its firm already set.
        /// </summary>
        public StaffViewModel(ref Staff staff, RepositoryManager repositoryManager)
        {
            if (staff == null)
            {
                throw new ArgumentNullException("staff");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _staff = staff;
            _repositoryManager = repositoryManager;
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        #endregion

        #region Common Properties

        public override string TitleName
        {
            get
            {
                return StringResource.StaffDetailsTitle;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Only the staff list opens this dialog; any other parent throws, and a null
                // ParentViewModel throws before the switch.
                switch (ParentViewModel.GetType().Name)
                {
                    case "StaffListViewModel":
                        return ((StaffListViewModel)ParentViewModel).CurrentFirm;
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
                    case "StaffListViewModel":
                        return ((StaffListViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        #endregion

        #region Specific Properties

        /// <summary>
        /// True until the staff member is stored: a stored staff member has an id.
        /// </summary>
        public bool IsNewStaff
        {
            get
            {
                return _staff.StaffId == 0;
            }
        }

        /// <summary>
        /// The staff code as typed; text that is not a number is kept and reported by validation.
        /// </summary>
        public string StaffCodeText
        {
            get
            {
                return _staff.StaffCodeText;
            }
            set
            {
                if (value == _staff.StaffCodeText)
                {
                    return;
                }
                _staff.StaffCodeText = value;
                OnPropertyChanged("StaffCodeText");
            }
        }

        public string StaffName
        {
            get
            {
                return _staff.StaffName;
            }
            set
            {
                if (value == _staff.StaffName)
                {
                    return;
                }
                _staff.StaffName = value;
                OnPropertyChanged("StaffName");
            }
        }

        public string StaffPhone
        {
            get
            {
                return _staff.StaffPhone;
            }
            set
            {
                if (value == _staff.StaffPhone)
                {
                    return;
                }
                _staff.StaffPhone = value;
                OnPropertyChanged("StaffPhone");
            }
        }

        /// <summary>
        /// The incentive rate in percent for the current financial year, as typed; text that is
        /// not a number is kept and reported by validation.
        /// </summary>
        public string IncentiveRateText
        {
            get
            {
                return CurrentIncentiveRate.RateText;
            }
            set
            {
                if (value == CurrentIncentiveRate.RateText)
                {
                    return;
                }
                CurrentIncentiveRate.RateText = value;
                OnPropertyChanged("IncentiveRateText");
            }
        }

        /// <summary>
        /// Null until the staff member is stored; the timestamps of an unsaved staff member are
        /// not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewStaff)
                {
                    return null;
                }
                return _staff.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewStaff)
                {
                    return null;
                }
                return _staff.EditionDateTime;
            }
        }

        /// <summary>
        /// The staff member's stored rate for the current financial year, or a new rate when none
        /// is stored yet. Read on first use, when ParentViewModel is set.
        /// </summary>
        private IncentiveRate CurrentIncentiveRate
        {
            get
            {
                if (_incentiveRate == null)
                {
                    if (!IsNewStaff)
                    {
                        IncentiveRateFilter incentiveRateFilter = new IncentiveRateFilter();
                        incentiveRateFilter.StaffId = _staff.StaffId;
                        incentiveRateFilter.FYInfoId = CurrentFirm.CurrentFYInfo.FYInfoId;
                        _incentiveRate = _repositoryManager.IncentiveRateRepository.GetIncentiveRate(incentiveRateFilter);
                    }
                    if (_incentiveRate == null)
                    {
                        _incentiveRate = new IncentiveRate();
                    }
                }
                return _incentiveRate;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the staff member and the incentive rate, then adds or updates the staff
        /// member and its rate for the current financial year. The dialog closes only when both
        /// are stored; the repositories report their own failures, and validation errors are shown
        /// here, all leaving the dialog open. A staff member stored without its rate is no longer
        /// new, so saving again stores only the rate.
        /// </summary>
        public void Save()
        {
            IncentiveRate incentiveRate = CurrentIncentiveRate;

            List<string> errors = new List<string>();
            List<string> incentiveRateErrors = new List<string>();
            _staff.IsValid(ref errors);
            incentiveRate.IsValid(ref incentiveRateErrors);
            errors.AddRange(incentiveRateErrors);
            if (errors.Count > 0)
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_StaffViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewStaff)
            {
                isSaved = _repositoryManager.StaffRepository.AddStaff(ref _staff);
            }
            else
            {
                isSaved = _repositoryManager.StaffRepository.UpdateStaff(_staff);
            }

            if (isSaved)
            {
                if (incentiveRate.IncentiveRateId == 0)
                {
                    incentiveRate.StaffId = _staff.StaffId;
                    incentiveRate.FYInfoId = CurrentFirm.CurrentFYInfo.FYInfoId;
                    isSaved = _repositoryManager.IncentiveRateRepository.AddIncentiveRate(ref incentiveRate);
                }
                else
                {
                    isSaved = _repositoryManager.IncentiveRateRepository.UpdateIncentiveRate(incentiveRate);
                }
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A new staff member that was not saved is taken off the firm it was given, so the firm's
        /// staff hold only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewStaff)
            {
                _staff.Firm = null;
            }
        }

        #endregion
    }
}
