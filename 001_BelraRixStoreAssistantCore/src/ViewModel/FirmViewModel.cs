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
    /// View model of the firm details dialog. It adds a new firm or updates an existing one; the
    /// default year, staff, tax, vendor and category of a new firm are created by the firm list
    /// once the dialog has saved the firm.
    /// </summary>
    public class FirmViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Firm _firm;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's firm itself, so a saved new firm carries its id back to
        /// the caller.
        /// </summary>
        public FirmViewModel(ref Firm firm, RepositoryManager repositoryManager)
        {
            if (firm == null)
            {
                throw new ArgumentNullException("firm");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _firm = firm;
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

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.FirmDetailsTitle;
            }
        }

        /// <summary>
        /// True until the firm is stored: a stored firm has an id.
        /// </summary>
        public bool IsNewFirm
        {
            get
            {
                return _firm.FirmId == 0;
            }
        }

        public string FirmName
        {
            get
            {
                return _firm.FirmName;
            }
            set
            {
                if (value == _firm.FirmName)
                {
                    return;
                }
                _firm.FirmName = value;
                OnPropertyChanged("FirmName");
            }
        }

        public string ShortName
        {
            get
            {
                return _firm.ShortName;
            }
            set
            {
                if (value == _firm.ShortName)
                {
                    return;
                }
                _firm.ShortName = value;
                OnPropertyChanged("ShortName");
            }
        }

        public string FirmAddress
        {
            get
            {
                return _firm.FirmAddress;
            }
            set
            {
                if (value == _firm.FirmAddress)
                {
                    return;
                }
                _firm.FirmAddress = value;
                OnPropertyChanged("FirmAddress");
            }
        }

        /// <summary>
        /// Day of the month on which the firm's financial years start (1 to 31).
        /// </summary>
        public int FYStartDay
        {
            get
            {
                return _firm.FYStartDay;
            }
            set
            {
                if (value == _firm.FYStartDay)
                {
                    return;
                }
                _firm.FYStartDay = value;
                OnPropertyChanged("FYStartDay");
            }
        }

        /// <summary>
        /// Month, as its name, in which the firm's financial years start.
        /// </summary>
        public string FYStartMonthText
        {
            get
            {
                return _firm.FYStartMonthText;
            }
            set
            {
                if (value == _firm.FYStartMonthText)
                {
                    return;
                }
                _firm.FYStartMonthText = value;
                OnPropertyChanged("FYStartMonthText");
            }
        }

        /// <summary>
        /// Bill series identification letter of regular bills.
        /// </summary>
        public string BSIRegular
        {
            get
            {
                return _firm.BSIRegular;
            }
            set
            {
                if (value == _firm.BSIRegular)
                {
                    return;
                }
                _firm.BSIRegular = value;
                OnPropertyChanged("BSIRegular");
            }
        }

        /// <summary>
        /// Bill series identification letter of hidden bills.
        /// </summary>
        public string BSIHidden
        {
            get
            {
                return _firm.BSIHidden;
            }
            set
            {
                if (value == _firm.BSIHidden)
                {
                    return;
                }
                _firm.BSIHidden = value;
                OnPropertyChanged("BSIHidden");
            }
        }

        public string CurrencySymbol
        {
            get
            {
                return _firm.CurrencySymbol;
            }
            set
            {
                if (value == _firm.CurrencySymbol)
                {
                    return;
                }
                _firm.CurrencySymbol = value;
                OnPropertyChanged("CurrencySymbol");
            }
        }

        /// <summary>
        /// Null until the firm is stored; the timestamps of an unsaved firm are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewFirm)
                {
                    return null;
                }
                return _firm.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewFirm)
                {
                    return null;
                }
                return _firm.EditionDateTime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the firm and adds or updates it. The dialog closes only when the repository
        /// stored it; the repository reports its own failures, and validation errors are shown
        /// here, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_firm.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_FirmViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewFirm)
            {
                isSaved = _repositoryManager.FirmRepository.AddFirm(ref _firm);
            }
            else
            {
                isSaved = _repositoryManager.FirmRepository.UpdateFirm(_firm);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        #endregion
    }
}
