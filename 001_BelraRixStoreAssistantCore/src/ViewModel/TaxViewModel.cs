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
    /// View model of the tax details dialog. It adds a new tax of the current firm or updates an
    /// existing one.
    /// </summary>
    public class TaxViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Tax _tax;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's tax itself; a new tax comes with its firm already set.
        /// </summary>
        public TaxViewModel(ref Tax tax, RepositoryManager repositoryManager)
        {
            if (tax == null)
            {
                throw new ArgumentNullException("tax");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _tax = tax;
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
                return StringResource.TaxDetailsTitle;
            }
        }

        /// <summary>
        /// True until the tax is stored: a stored tax has an id.
        /// </summary>
        public bool IsNewTax
        {
            get
            {
                return _tax.TaxId == 0;
            }
        }

        public string TaxName
        {
            get
            {
                return _tax.TaxName;
            }
            set
            {
                if (value == _tax.TaxName)
                {
                    return;
                }
                _tax.TaxName = value;
                OnPropertyChanged("TaxName");
            }
        }

        public string NameOnBill
        {
            get
            {
                return _tax.NameOnBill;
            }
            set
            {
                if (value == _tax.NameOnBill)
                {
                    return;
                }
                _tax.NameOnBill = value;
                OnPropertyChanged("NameOnBill");
            }
        }

        /// <summary>
        /// The tax code as typed; text that is not a number is kept and reported by validation.
        /// </summary>
        public string TaxCodeText
        {
            get
            {
                return _tax.TaxCodeText;
            }
            set
            {
                if (value == _tax.TaxCodeText)
                {
                    return;
                }
                _tax.TaxCodeText = value;
                OnPropertyChanged("TaxCodeText");
            }
        }

        /// <summary>
        /// The tax rate in percent as typed; text that is not a number is kept and reported by
        /// validation.
        /// </summary>
        public string TaxRateText
        {
            get
            {
                return _tax.TaxRateText;
            }
            set
            {
                if (value == _tax.TaxRateText)
                {
                    return;
                }
                _tax.TaxRateText = value;
                OnPropertyChanged("TaxRateText");
            }
        }

        /// <summary>
        /// Null until the tax is stored; the timestamps of an unsaved tax are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewTax)
                {
                    return null;
                }
                return _tax.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewTax)
                {
                    return null;
                }
                return _tax.EditionDateTime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the tax and adds or updates it. The dialog closes only when the repository
        /// stored it; the repository reports its own failures, and validation errors are shown
        /// here, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_tax.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_TaxViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewTax)
            {
                isSaved = _repositoryManager.TaxRepository.AddTax(ref _tax);
            }
            else
            {
                isSaved = _repositoryManager.TaxRepository.UpdateTax(_tax);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A new tax that was not saved is taken off the firm it was given, so the firm's taxes hold
        /// only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewTax)
            {
                _tax.Firm = null;
            }
        }

        #endregion
    }
}
