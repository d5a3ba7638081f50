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
    /// View model of the variety value details dialog. It adds a new value to a variety feature or
    /// renames an existing one.
    /// </summary>
    public class VarietyValueViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private VarietyValue _varietyValue;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's variety value itself; a new value comes with its feature
        /// id already set.
        /// </summary>
        public VarietyValueViewModel(ref VarietyValue varietyValue, RepositoryManager repositoryManager)
        {
            if (varietyValue == null)
            {
                throw new ArgumentNullException("varietyValue");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _varietyValue = varietyValue;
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
                return StringResource.VarietyValueDetailsTitle;
            }
        }

        /// <summary>
        /// True until the variety value is stored: a stored value has an id. The variety list
        /// reloads its values only when this is false after the dialog.
        /// </summary>
        public bool IsNewVarietyValue
        {
            get
            {
                return _varietyValue.VarietyValueId == 0;
            }
        }

        public string VarietyValueName
        {
            get
            {
                return _varietyValue.VarietyValueName;
            }
            set
            {
                if (value == _varietyValue.VarietyValueName)
                {
                    return;
                }
                _varietyValue.VarietyValueName = value;
                OnPropertyChanged("VarietyValueName");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the variety value and adds or updates it. The dialog closes only when the
        /// repository stored it; otherwise it stays open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_varietyValue.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyValueViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewVarietyValue)
            {
                isSaved = _repositoryManager.VarietyValueRepository.AddVarietyValue(ref _varietyValue);
            }
            else
            {
                isSaved = _repositoryManager.VarietyValueRepository.UpdateVarietyValue(_varietyValue);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        #endregion
    }
}
