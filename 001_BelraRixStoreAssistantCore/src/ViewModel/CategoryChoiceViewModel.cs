/*
 * Dialog view model for picking a category of one firm. UpdateCategoryList loads the firm's
 * categories into the FirstGeneration tree, optionally under a synthetic All root. UseSelected or
 * UseNone closes the workspace with StateChanged set, and the pick is then read from
 * SelectedCategory. CategoryList is a separate flat list that the repository's add, update and
 * delete events keep current. DeleteCategory removes categories through the same repository after
 * the user confirms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class CategoryChoiceViewModel : WorkspaceViewModel
    {
        #region Fields
        private readonly Firm _currentFirm = null;
        private readonly RepositoryManager _repositoryManager = null;
        private Category _selectedItem = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are required. The handlers subscribed here keep CategoryList in step with
        /// repository changes. IncludeAll and IncludeDefault start false and must be set before
        /// UpdateCategoryList for them to take effect.
        /// </summary>
        public CategoryChoiceViewModel(RepositoryManager repositoryManager, Firm firm)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            if (firm == null)
            {
                throw new ArgumentNullException("firm");
            }
            this._repositoryManager = repositoryManager;
            this._currentFirm = firm;
            this._repositoryManager.CategoryRepository.CategoryAdded += (sender, e) => { this.OnCategoryAddition(sender, e); };
            this._repositoryManager.CategoryRepository.CategoryUpdated += (sender, e) => { this.OnCategoryUpdated(sender, e); };
            this._repositoryManager.CategoryRepository.CategoryDeleted += (sender, e) => { this.OnCategoryDeleted(sender, e); };
            this.IncludeAll = false;
            this.IncludeDefault = false;
        }

        #endregion

        #region Commands

        private RelayCommand _useSelectedCommand;

        public ICommand UseSelectedCommand
        {
            get
            {
                if (_useSelectedCommand == null)
                {
                    // Enabled only while SelectedCategory is set. The command parameter is cast to
                    // IList, but UseSelected does not read it.
                    _useSelectedCommand = new RelayCommand(param => this.UseSelected((IList)param), 
                        param => this.CanUseSelected() );
                }
                return _useSelectedCommand;
            }
        }

        private RelayCommand _useNoneCommand;

        public ICommand UseNoneCommand
        {
            get
            {
                if (_useNoneCommand == null)
                {
                    // No CanExecute predicate is given, so this command is always available.
                    _useNoneCommand = new RelayCommand(param => this.UseNone());
                }
                return _useNoneCommand;
            }
        }


        #endregion

        #region Private Properties

        private readonly ObservableCollection<CategoryViewModelForTreeView> _firstGeneration = new ObservableCollection<CategoryViewModelForTreeView>();
		private ObservableCollection<Category> _categories = new ObservableCollection<Category>();
        private CategoryFilter _categoryFilter = new CategoryFilter();
        #endregion

        #region Public Properties       
        public ObservableCollection<Category> CategoryList
        {
            get
            {
                return this._categories;
            }
            set
            {
                this._categories = value;
                this.OnPropertyChanged("CategoryList");
            }
        }


        public string TitleName
        {
            get
            {
                return StringResource.Select_Category;
            }
        }

        public Category SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                this._selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }
        /// <summary>
        /// The dialog's result, read after it closes; UseNone replaces it with a new Category named
        /// All.
        /// </summary>
        public Category SelectedCategory
        {
            get;
            set;
        }

        public bool IncludeAll
        {
            get;
            set;
        }

        public bool IncludeDefault
        {
            get;
            set;
        }

        public ObservableCollection<CategoryViewModelForTreeView> FirstGeneration
        {
            get
            {
                return _firstGeneration;
            }
        }

        #endregion

        #region InstanceMethod
        private bool CanUseSelected()
        {
            if (this.SelectedCategory != null)
            {
                return true;
            }
            return false;
        }

        public void UseNone()
        {
            // Only the name of this placeholder category is set here.
            var category = new Category();
            category.CategoryName = StringResource.All;
            this.SelectedCategory = category;
            this.StateChanged = true;
            this.CloseCommand.Execute(null);
        }

        /// <summary>
        /// StateChanged is set before closing; the chosen value is whatever SelectedCategory
        /// already holds.
        /// </summary>
        public void UseSelected(IList obj)
        {
            this.StateChanged = true;
            this.CloseCommand.Execute(null);
        }

        /// <summary>
        /// Every item in obj is cast to Category, so a list holding anything else throws
        /// InvalidCastException. The confirmation and deletion run only when SelectedItem is set;
        /// otherwise an error box is shown and nothing is deleted.
        /// </summary>
        public void DeleteCategory(IList obj)
        {
            var selected = new List<Category>();
            foreach (Category category in obj)
            {
                selected.Add(category);
            }

            if (this.SelectedItem != null)
            {
                string content = "";
                // Builds the confirmation text with a comma and a newline between names. For A, B
                // and C it gives A, newline, B, newline, C, with no trailing separator.
                for (int i = 0; i < obj.Count; i++)
                {
                    content += selected[i].ToString();
                    if (i < obj.Count - 1)
                    {
                        content += GlobalUtilities.Comma;
                        content += GlobalUtilities.NewLine;
                    }
                }
                var response = MessageBoxInvoker.Instance.ShowConfirmation(Core.Properties.StringResource.Confirm_Category_Delete, Core.Properties.StringResource.Selected_Categories, content);
                if (response == CustomMessageBoxHelper.MessageBoxResult.Yes)
                {
                    // Only after a Yes answer, each category is deleted through its own repository
                    // call.
                    for (int i = 0; i < selected.Count; i++)
                    {
                        this._repositoryManager.CategoryRepository.DeleteCategory(selected[i]);
                    }
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(Core.Properties.StringResource.Error_Category_List_NoCategorySelected, Core.Properties.StringResource.Close);
            }
            selected.Clear();
        }



        public void UpdateCategoryList()
        {
            // Each call builds a fresh filter for the current firm with no parent category id.
            // Default categories are requested only when IncludeDefault is true.
            this._categoryFilter = new CategoryFilter();
            this._categoryFilter.FirmId = this._currentFirm.FirmId;
            this._categoryFilter.ParentCategoryId = null;
            if (this.IncludeDefault)
            {
                this._categoryFilter.IncludeDefaultCategory = true;
            }
            IList<Category> allCategory = this._repositoryManager.CategoryRepository.GetCategories(this._categoryFilter);           

            // With IncludeAll, a synthetic All category is the single root and every loaded
            // category becomes its child. Otherwise each loaded category is a root. New nodes are
            // appended, and earlier entries in FirstGeneration are not cleared.
            if (this.IncludeAll)
            {
                var allcategory = new Category();
                allcategory.CategoryName = StringResource.All;
                foreach (Category category in allCategory)
                {
                    allcategory.Categories.Add(category);
                }
                this._firstGeneration.Add(new CategoryViewModelForTreeView(allcategory));
            }
            else
            {
                foreach (Category category in allCategory)
                {
                    this._firstGeneration.Add(new CategoryViewModelForTreeView(category));
                }
            }
            // Expands the second level of the tree. With IncludeAll that is the loaded categories
            // under All; otherwise it is the children of each loaded category.
            foreach (CategoryViewModelForTreeView parentCategory in this._firstGeneration)
            {
                var childCategories = parentCategory.ChildrenCategoryViewModelForTreeView;
                foreach (CategoryViewModelForTreeView childCategory in childCategories)
                {
                    childCategory.IsExpanded = true;
                }

            }
        }
     
		#endregion 

        #region Data access notifications
        private void OnCategoryAddition(object sender, CategoryAddedEventArgs e)
        {
            this._categories.Add(e.NewCategory);
        }
        private void OnCategoryUpdated(object sender, CategoryUpdatedEventArgs e)
        {					
            // IndexOf relies on Category equality to find the stored item. Removing it and
            // reinserting it at the same index raises collection-change notifications, so bound
            // views refresh it, and the updated item becomes SelectedItem.
            int index = this._categories.IndexOf(e.UpdatedCategory);
            if (index > -1 && index < this._categories.Count)
            {
				this._categories.Remove(e.UpdatedCategory);	
                this._categories.Insert(index, e.UpdatedCategory);
                this.SelectedItem = this._categories[index];
            }

        }
        private void OnCategoryDeleted(object sender, CategoryDeletedEventArgs e)
        {
            // Remove does nothing when the category is not in the list.
            this._categories.Remove(e.DeletedCategory);
        }
        #endregion
    }
}
