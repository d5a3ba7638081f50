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
    /// View model of the variety feature details dialog. It adds a new variety feature of a
    /// category or renames an existing one.
    /// </summary>
    public class VarietyFeatureViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private VarietyFeature _varietyFeature;
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's variety feature itself, so after a successful add the
        /// caller's object holds the generated id.
        /// </summary>
        public VarietyFeatureViewModel(ref VarietyFeature varietyFeature, RepositoryManager repositoryManager)
        {
            if (varietyFeature == null)
            {
                throw new ArgumentNullException("varietyFeature");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _varietyFeature = varietyFeature;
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
                return StringResource.VarietyFeatureDetailsTitle;
            }
        }

        /// <summary>
        /// True until the variety feature is stored: a stored feature has an id. The variety list
        /// reads it after the dialog closes to know whether a feature was added.
        /// </summary>
        public bool IsNewVarietyFeature
        {
            get
            {
                return _varietyFeature.VarietyFeatureId == 0;
            }
        }

        public string VarietyFeatureName
        {
            get
            {
                return _varietyFeature.VarietyFeatureName;
            }
            set
            {
                if (value == _varietyFeature.VarietyFeatureName)
                {
                    return;
                }
                _varietyFeature.VarietyFeatureName = value;
                OnPropertyChanged("VarietyFeatureName");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the variety feature and adds or updates it. The dialog closes only when the
        /// repository stored it; validation errors are shown here and the repository reports its
        /// own failures, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_varietyFeature.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyFeatureViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewVarietyFeature)
            {
                isSaved = _repositoryManager.VarietyFeatureRepository.AddVarietyFeature(ref _varietyFeature);
            }
            else
            {
                isSaved = _repositoryManager.VarietyFeatureRepository.UpdateVarietyFeature(_varietyFeature);
            }

            if (isSaved)
            {
                CloseCommand.Execute(null);
            }
        }

        #endregion
    }
}
