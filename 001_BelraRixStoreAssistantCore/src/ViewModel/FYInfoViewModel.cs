using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the financial year dialog. The user gives the start year; the start day and
    /// month are the firm's. The incentive rates of a new year are added by the financial year
    /// list once the dialog has saved the year.
    /// </summary>
    public class FYInfoViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private FYInfo _fYInfo;
        private string _fYStartYearText;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's year itself, so a saved new year carries its id back to
        /// the caller; the year must come with its firm already set.
        /// </summary>
        public FYInfoViewModel(ref FYInfo fYInfo, RepositoryManager repositoryManager)
        {
            if (fYInfo == null)
            {
                throw new ArgumentNullException("fYInfo");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _fYInfo = fYInfo;
            _repositoryManager = repositoryManager;
            // A year not given yet shows an empty box rather than 0.
            _fYStartYearText = (_fYInfo.FYStartYear > 0) ? _fYInfo.FYStartYear.ToString() : "";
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

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.FYInfoDetailsTitle;
            }
        }

        /// <summary>
        /// True until the year is stored: a stored year has an id.
        /// </summary>
        public bool IsNewFYInfo
        {
            get
            {
                return _fYInfo.FYInfoId == 0;
            }
        }

        /// <summary>
        /// The start year as typed. Text that is not a number sets the year to InvalidNumber and
        /// is reported when saving.
        /// </summary>
        public string FYStartYearText
        {
            get
            {
                return _fYStartYearText;
            }
            set
            {
                if (value == _fYStartYearText)
                {
                    return;
                }
                _fYStartYearText = value;
                int year;
                if (Int32.TryParse(value, out year))
                {
                    _fYInfo.FYStartYear = year;
                }
                else
                {
                    _fYInfo.FYStartYear = GlobalUtilities.InvalidNumber;
                }
                OnPropertyChanged("FYStartYearText");
            }
        }

        /// <summary>
        /// Day of the month on which the firm's financial years start.
        /// </summary>
        public int FYStartDay
        {
            get
            {
                return _fYInfo.Firm.FYStartDay;
            }
        }

        /// <summary>
        /// Month, as its name, in which the firm's financial years start.
        /// </summary>
        public string FYStartMonthText
        {
            get
            {
                return _fYInfo.Firm.FYStartMonthText;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks the start year and adds or updates the year; a new year starts with its first
        /// day as the date in use. The dialog closes only when the repository stored the year; the
        /// repository reports its own failures, such as a year that already exists, and validation
        /// errors are shown here, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            _fYInfo.IsValid(ref errors);
            // The year must give a start date and an end of year that DateTime can hold.
            if (_fYInfo.FYStartYear < DateTime.MinValue.Year || _fYInfo.FYStartYear >= DateTime.MaxValue.Year)
            {
                errors.Add(StringResource.Error_FYInfo_InvalidFYStartYear);
            }
            if (errors.Count > 0)
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_FYInfoViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewFYInfo)
            {
                _fYInfo.DateInUse = _fYInfo.StartDate;
                isSaved = _repositoryManager.FYInfoRepository.AddFYInfo(ref _fYInfo);
            }
            else
            {
                isSaved = _repositoryManager.FYInfoRepository.UpdateFYInfo(_fYInfo);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A new year that was not saved is taken off the firm it was given, so the firm's years
        /// hold only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewFYInfo)
            {
                _fYInfo.Firm = null;
            }
        }

        #endregion
    }
}
