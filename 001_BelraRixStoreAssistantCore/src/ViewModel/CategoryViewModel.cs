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
    /// View model of the category details dialog. It adds a new category of the current firm or
    /// updates an existing one, and sets StateChanged once it has stored the category so the
    /// category list knows to rebuild its tree.
    /// </summary>
    public class CategoryViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Category _category;
        private RelayCommand _saveCommand;
        private RelayCommand _showVarietiesCommand;
        private IList<Tax> _taxes = new List<Tax>();
        private string _parentCategoryName = "";

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's category itself; a new category comes with its firm and
        /// parent already set. Call SetDefaultValues after ParentViewModel is set.
        /// </summary>
        public CategoryViewModel(ref Category category, RepositoryManager repositoryManager)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _category = category;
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

        /// <summary>
        /// Opens the variety features and values of a stored category.
        /// </summary>
        public ICommand ShowVarietiesCommand
        {
            get
            {
                if (_showVarietiesCommand == null)
                {
                    _showVarietiesCommand = new RelayCommand(param => this.ShowVarieties(), param => !this.IsNewCategory);
                }
                return _showVarietiesCommand;
            }
        }

        #endregion

        #region Common Properties

        public override string TitleName
        {
            get
            {
                return StringResource.CategoryDetailsTitle;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Only the category list opens this dialog; any other parent throws, and a null
                // ParentViewModel throws before the switch.
                switch (ParentViewModel.GetType().Name)
                {
                    case "CategoryListViewModel":
                        return ((CategoryListViewModel)ParentViewModel).CurrentFirm;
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
                    case "CategoryListViewModel":
                        return ((CategoryListViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        #endregion

        #region Specific Properties

        /// <summary>
        /// Id of the category; 0 while it is new.
        /// </summary>
        public long CategoryId
        {
            get
            {
                return _category.CategoryId;
            }
        }

        /// <summary>
        /// True until the category is stored: a stored category has an id.
        /// </summary>
        public bool IsNewCategory
        {
            get
            {
                return _category.CategoryId == 0;
            }
        }

        public string CategoryName
        {
            get
            {
                return _category.CategoryName;
            }
            set
            {
                if (value == _category.CategoryName)
                {
                    return;
                }
                _category.CategoryName = value;
                OnPropertyChanged("CategoryName");
            }
        }

        public bool IsTaxable
        {
            get
            {
                return _category.IsTaxable;
            }
            set
            {
                if (value == _category.IsTaxable)
                {
                    return;
                }
                _category.IsTaxable = value;
                OnPropertyChanged("IsTaxable");
            }
        }

        /// <summary>
        /// Name of the parent category; empty for a top-level category. Read by SetDefaultValues.
        /// </summary>
        public string ParentCategoryName
        {
            get
            {
                return _parentCategoryName;
            }
        }

        /// <summary>
        /// The firm's taxes, the default tax included, as loaded by SetDefaultValues.
        /// </summary>
        public IList<Tax> TaxList
        {
            get
            {
                return _taxes;
            }
        }

        /// <summary>
        /// The tax of the category, taken from TaxList by its id. Only TaxId is set, so the
        /// category's Tax reference is never loaded here.
        /// </summary>
        public Tax SelectedTax
        {
            get
            {
                foreach (Tax tax in _taxes)
                {
                    if (tax.TaxId == _category.TaxId)
                    {
                        return tax;
                    }
                }
                return null;
            }
            set
            {
                if (value == null || value.TaxId == _category.TaxId)
                {
                    return;
                }
                _category.TaxId = value.TaxId;
                OnPropertyChanged("SelectedTax");
            }
        }

        /// <summary>
        /// Null until the category is stored; the timestamps of an unsaved category are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewCategory)
                {
                    return null;
                }
                return _category.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewCategory)
                {
                    return null;
                }
                return _category.EditionDateTime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the firm's taxes and the parent category's name. A category without a tax gets
        /// the firm's default tax. Needs ParentViewModel, for the current firm.
        /// </summary>
        public void SetDefaultValues()
        {
            TaxFilter taxFilter = new TaxFilter();
            taxFilter.FirmId = CurrentFirm.FirmId;
            taxFilter.IncludeDefaultTax = true;
            _taxes = _repositoryManager.TaxRepository.GetTaxes(taxFilter);

            if (_category.TaxId == null && CurrentFirm.DefaultTax != null)
            {
                _category.TaxId = CurrentFirm.DefaultTax.TaxId;
            }

            _parentCategoryName = "";
            if (_category.ParentCategoryId != null)
            {
                Category parentCategory = _repositoryManager.CategoryRepository.GetCategory(_category.ParentCategoryId.Value);
                if (parentCategory != null)
                {
                    _parentCategoryName = parentCategory.CategoryName;
                }
            }

            OnPropertyChanged("TaxList");
            OnPropertyChanged("SelectedTax");
            OnPropertyChanged("ParentCategoryName");
        }

        /// <summary>
        /// The variety list edits the features of this category.
        /// </summary>
        public void ShowVarieties()
        {
            VarietyListViewModel varietyListViewModel = new VarietyListViewModel(_repositoryManager);
            varietyListViewModel.ParentViewModel = this;
            varietyListViewModel.UpdateVarietyList();
            NavigationActions.ShowVarietyListDialog(varietyListViewModel);
            varietyListViewModel.Dispose();
        }

        /// <summary>
        /// Validates the category and adds or updates it. The dialog closes only when the
        /// repository stored it; the repository reports its own failures, and validation errors
        /// are shown here, both leaving the dialog open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_category.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_CategoryViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewCategory)
            {
                isSaved = _repositoryManager.CategoryRepository.AddCategory(ref _category);
            }
            else
            {
                isSaved = _repositoryManager.CategoryRepository.UpdateCategory(_category);
            }

            if (isSaved)
            {
                StateChanged = true;
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A new category that was not saved is taken off the firm it was given, so the firm's
        /// categories hold only stored ones.
        /// </summary>
        protected override void OnDispose()
        {
            if (IsNewCategory)
            {
                _category.Firm = null;
            }
        }

        #endregion
    }
}
