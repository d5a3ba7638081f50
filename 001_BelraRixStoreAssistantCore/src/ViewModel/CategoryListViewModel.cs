/*
 * Backs a category list screen for the current firm. It builds a tree of top-level categories for
 * display, opens a details dialog to create or edit a category, and deletes a category after two
 * confirmations. The firm and user are read from the parent main window view model, so
 * ParentViewModel must be a MainWndViewModel before the firm-dependent members run. The tree is
 * rebuilt, and the selection cleared, after a dialog reports a change or a background delete
 * completes. Deleting moves the category's items to the firm's default category, repointing their
 * bill and variety distribution records, then hangs the direct children on the deleted category's
 * parent before removing the category itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;
using System.Linq;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Workspace view model whose commands act on SelectedCategory and whose FirstGeneration
    /// collection feeds a category tree view.
    /// </summary>
    public class CategoryListViewModel : WorkspaceViewModel
    {
        #region Attributes

        /// <summary>
        /// The same repository manager is handed to every CategoryViewModel this class opens, so
        /// dialogs and list share one data access path.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;
        /// <summary>
        /// Drives CanEdit and CanDelete, becomes the parent of a newly created category, and is the
        /// category removed by DeleteCategory.
        /// </summary>
        private Category _selectedCategory;

        #region ICommand Attributes
        /// <summary>
        /// Each command is built on first access to its property and then reused, so every binding
        /// sees the same instance.
        /// </summary>
        private RelayCommand _newCategoryCommand = null;
        private RelayCommand _editCategoryCommand = null;
        private RelayCommand _deleteCategoryCommand = null;
        #endregion

        /// <summary>
        /// Readonly so the bound reference never changes; UpdateCategoryList clears and refills it
        /// in place instead of replacing it.
        /// </summary>
        private readonly ObservableCollection<CategoryViewModelForTreeView> _firstGeneration = new ObservableCollection<CategoryViewModelForTreeView>();

        /// <summary>
        /// Not filled by UpdateCategoryList; it changes only through the CategoryList setter or
        /// UpdateCategorys.
        /// </summary>
        private ObservableCollection<Category> _categories = new ObservableCollection<Category>();

        /// <summary>
        /// Replaced with a fresh filter on each UpdateCategoryList call, so no criteria carry over
        /// from a previous query.
        /// </summary>
        private CategoryFilter _categoryFilter = new CategoryFilter();
        #endregion

        #region Constructor
        public CategoryListViewModel(RepositoryManager repositoryManager)
        {
            // Rejecting null here keeps every later repository access in this class free of null
            // checks.
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // The lambdas forward to the three handlers at the end of the class; the subscriptions
            // make the repository's events hold a reference to this view model.
            _repositoryManager.CategoryRepository.CategoryAdded += (sender, e) => OnCategoryAddition(sender, e);
            _repositoryManager.CategoryRepository.CategoryUpdated += (sender, e) => OnCategoryUpdated(sender, e);
            _repositoryManager.CategoryRepository.CategoryDeleted += (sender, e) => OnCategoryDeleted(sender, e);
        }
        #endregion

        #region ICommands

        #region Create Commands
        /// <summary>
        /// Created without a can-execute delegate, so creating a category is allowed with or
        /// without a selection.
        /// </summary>
        public ICommand NewCategoryCommand
        {
            get
            {
                if (this._newCategoryCommand == null)
                {
                    this._newCategoryCommand = new RelayCommand(param => this.NewCategory());
                }

                return _newCategoryCommand;
            }
        }

        /// <summary>
        /// Enabled only while a category is selected, through CanEdit.
        /// </summary>
        public ICommand EditCategoryCommand
        {
            get
            {
                return _editCategoryCommand
                     ?? (_editCategoryCommand = new RelayCommand(param => this.EditCategory(), param => this.CanEdit()));
            }
        }

        /// <summary>
        /// Enabled only while a category is selected, through CanDelete; CanDeleteCategory plays no
        /// part in this check.
        /// </summary>
        public ICommand DeleteCategoryCommand
        {
            get
            {
                return _deleteCategoryCommand
                    ?? (_deleteCategoryCommand = new RelayCommand(param => this.DeleteCategory(), param => this.CanDelete()));
            }
        }
        #endregion

        #endregion

        #region Properties

        public ObservableCollection<Category> CategoryList
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                this.OnPropertyChanged("CategoryList");
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the parent is another view model type, and a
        /// null parent leads to NullReferenceException.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                MainWndViewModel viewModel = (MainWndViewModel)base.ParentViewModel;
                return viewModel.CurrentFirm;
            }
        }

        /// <summary>
        /// Same cast-and-read pattern as CurrentFirm, with the same requirement on ParentViewModel.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                MainWndViewModel viewModel = (MainWndViewModel)base.ParentViewModel;
                return viewModel.CurrentUser;
            }
        }

        public string TitleName
        {
            get
            {
                return StringResource.CategoryList;
            }
        }

        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                _selectedCategory = value;
                // Raised on every assignment, even when the same category is set again.
                OnPropertyChanged("SelectedCategory");
            }
        }

        public ObservableCollection<CategoryViewModelForTreeView> FirstGeneration
        {
            get
            {
                return this._firstGeneration;
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// CanEdit and CanDelete apply the same single test: a category is selected.
        /// </summary>
        private bool CanEdit()
        {
            if (SelectedCategory != null)
            {
                return true;
            }

            return false;
        }

        private bool CanDelete()
        {
            if (SelectedCategory != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if category to delete is not having any child
        /// Returns false if category to delete is having any child
        /// If there is any error then also, returns false
        /// </summary>
        private bool CanDeleteCategory(Category category)
        {
            // A null result from the repository counts as no children; for example, a query
            // returning two child categories gives false.
            try
            {
                // Scoped to the current firm and to categories whose parent is the one given, so
                // only direct children are counted.
                CategoryFilter categoryFilter = new CategoryFilter();
                categoryFilter.FirmId = CurrentFirm.FirmId;
                categoryFilter.ParentCategoryId = category.CategoryId;

                IList<Category> count = _repositoryManager.CategoryRepository.GetCategories(categoryFilter);

                if (null != count)
                {
                    if (count.Count > 0)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Without a selection ParentCategoryId keeps its default, so the new category is created
        /// at the top level.
        /// </summary>
        public void NewCategory()
        {
            Category newCategory = new Category();
            newCategory.Firm = this.CurrentFirm;

            if (this.SelectedCategory != null)
            {
                newCategory.ParentCategoryId = this.SelectedCategory.CategoryId;
            }

            // Passed by ref, so the dialog view model can replace the instance held in
            // newCategory.
            CategoryViewModel categoryViewModel = new CategoryViewModel(ref newCategory, _repositoryManager);
            categoryViewModel.ParentViewModel = this;

            categoryViewModel.SetDefaultValues();
            NavigationActions.ShowCategoryDetailsDialog(categoryViewModel);

            // StateChanged is read once ShowCategoryDetailsDialog returns; only when it is set is
            // the tree rebuilt.
            if (categoryViewModel.StateChanged)
            {
                UpdateCategoryList();
            }

            categoryViewModel.Dispose();
        }

        public void EditCategory()
        {
            if (this.SelectedCategory != null)
            {
                // The category is fetched again by id from the repository rather than editing the
                // object held by SelectedCategory.
                Category categoryToEdit = _repositoryManager.CategoryRepository.GetCategory(this.SelectedCategory.CategoryId);

                CategoryViewModel categoryViewModel = new CategoryViewModel(ref categoryToEdit, _repositoryManager);
                categoryViewModel.ParentViewModel = this;
                categoryViewModel.SetDefaultValues();

                NavigationActions.ShowCategoryDetailsDialog(categoryViewModel);

                if (categoryViewModel.StateChanged)
                {
                    UpdateCategoryList();
                }

                // The dialog view model is disposed whether or not anything changed.
                categoryViewModel.Dispose();
            }
            else
            {
                // Reached when EditCategory is called directly with no selection, since the
                // command itself stays disabled in that state.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Category_List_NoCategorySelected, StringResource.Close);
            }
        }

        public void DeleteCategory()
        {
            CustomMessageBoxHelper.MessageBoxResult result;
            string logicalConflictsDetailText;

            if (this.SelectedCategory != null)
            {
                // The confirmation lists only the selected category's ToString text.
                string textForConfirmMessage = "";
                textForConfirmMessage += SelectedCategory.ToString();

                result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Category_Delete, StringResource.Selected_Categories, textForConfirmMessage);
                if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                {
                    // A second confirmation spells out the side effects on items and records. Both
                    // dialogs must return Yes before anything is deleted.
                    logicalConflictsDetailText = StringResource.Category_Delete_WithImplications1 + GlobalUtilities.NewLine + StringResource.Category_Delete_WithImplications2 + GlobalUtilities.NewLine;
                    result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Category_Delete_WithImplications_Heading, StringResource.Implications, logicalConflictsDetailText);

                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        // A new worker is created for each delete; DoWork does the removal,
                        // ProgressChanged updates the progress display and RunWorkerCompleted
                        // closes it and rebuilds the tree.
                        this.BackgroundWorker = new AdvBackgroundWorker();
                        this.BackgroundWorker.IsCancelled = false;
                        this.BackgroundWorker.WorkerReportsProgress = true;
                        this.BackgroundWorker.WorkerSupportsCancellation = false;

                        this.BackgroundWorker.DoWork += (s, args) =>
                        {
                            // SelectedCategory is read when DoWork runs, not captured when the
                            // user confirmed.
                            this.DeleteCategory(SelectedCategory);
                        };

                        this.BackgroundWorker.RunWorkerCompleted += (s, args) =>
                        {
                            this.CloseProgress();
                            this.UpdateCategoryList();
                        };

                        this.BackgroundWorker.ProgressChanged += (s, args) =>
                        {
                            // The reported percentage goes straight into the progress indicator;
                            // the private DeleteCategory reports only 0 and 100.
                            this.progress.Indicator = args.ProgressPercentage;
                            this.UpdateProgress();
                        };

                        this.BackgroundWorker.RunWorkerAsync();
                        // The progress display is shown after the worker has been started.
                        this.ShowProgress(this);
                    }
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Category_List_NoCategorySelected, StringResource.Close);
            }
        }

        /// <summary>
        /// Moves the category's items to the firm's default category, reattaches its direct
        /// children to its parent, then deletes it; any exception is caught and shown together with
        /// its message.
        /// </summary>
        private void DeleteCategory(Category categoryToDelete)
        {
            bool deleteIsSuccessfull = true;

            try
            {
                // Without a default category nothing is moved, reattached or deleted, and no
                // message is shown.
                if (CurrentFirm.DefaultCategory != null)
                {
                    // The worker can be null when this runs outside the background path; progress
                    // text and reports are skipped in that case.
                    AdvBackgroundWorker worker = this.BackgroundWorker;

                    // Re-read by id so the item list reflects the repository, not the instance
                    // passed in.
                    Category currentCategory = _repositoryManager.CategoryRepository.GetCategory(categoryToDelete.CategoryId);
                    if (currentCategory != null)
                    {
                        for (int i = 0; i < currentCategory.Items.Count; i++)
                        {
                            //update item referrig to categoryToDelete to some other category
                            Item item = _repositoryManager.ItemRepository.GetItem(currentCategory.Items[i].ItemId);
                            // Items the repository no longer returns are skipped and do not change
                            // deleteIsSuccessfull.
                            if (item != null)
                            {
                                if (worker != null)
                                {
                                    this.progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.ItemList;
                                }

                                // Logic of Updating Item's CategoryId
                                foreach (Lot lot in item.Lots)
                                {
                                    List<Int64> billItemDetailIds = new List<Int64>();
                                    List<Int64> itemVarietyDistributionDetailIds = new List<Int64>();
                                    // Stays zero unless the repository creates a new distribution,
                                    // and zero disables the bill detail update below.
                                    Int64 categorySpecificVarietyDistributionId = 0;

                                    // The repository fills the three ref values: bill item detail
                                    // ids to repoint, the id of the new category-specific variety
                                    // distribution, and the old distribution detail ids to remove.
                                    // A distribution id of zero means none was created. The new
                                    // rows are made for the default category the item moves to.
                                    _repositoryManager.ItemVarietyDistributionDetailRepository
                                        .CreateItemVarietyDistributionsToReferNewCategory(lot, CurrentFirm.DefaultCategory, ref billItemDetailIds, ref categorySpecificVarietyDistributionId, ref itemVarietyDistributionDetailIds);

                                    //implementing above information for BillItemDetail
                                    for (int j = 0; j < billItemDetailIds.Count; j++)
                                    {
                                        // Only positive ids are used; with
                                        // categorySpecificVarietyDistributionId still 0, no bill
                                        // item detail of this lot is updated.
                                        if (billItemDetailIds[j] > 0 && categorySpecificVarietyDistributionId > 0)
                                        {
                                            _repositoryManager.BillItemDetailRepository.UpdateBillItemDetails(billItemDetailIds[j], categorySpecificVarietyDistributionId);
                                        }
                                    }

                                    //implementing above information for ItemVarityDistributionDetail
                                    for (int k = 0; k < itemVarietyDistributionDetailIds.Count; k++)
                                    {
                                        // Each old distribution detail is fetched again and
                                        // deleted only if it still exists.
                                        ItemVarietyDistributionDetail ivdd = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetail(itemVarietyDistributionDetailIds[k]);
                                        if (ivdd != null)
                                        {
                                            _repositoryManager.ItemVarietyDistributionDetailRepository.DeleteItemVarietyDistributionDetail(ivdd);
                                        }
                                    }
                                }

                                // The category id is switched only after all of the item's lots
                                // were processed.
                                item.CategoryId = CurrentFirm.DefaultCategory.CategoryId;
                                // The flag stays false once any item update has failed.
                                deleteIsSuccessfull &= _repositoryManager.ItemRepository.UpdateItem(item);
                            }
                        }
                        //update parentCategoryId of children accordingly

                        long? parentCategoryId = null;
                        // With no parent, parentCategoryId stays null and the children become
                        // top-level categories; deleting B under A puts B's children directly
                        // under A.
                        if (categoryToDelete.ParentCategoryId != null)
                        {
                            parentCategoryId = categoryToDelete.ParentCategoryId;
                        }

                        // Child ids come from the category passed in, not from the copy re-read
                        // from the repository. Only the direct children move; their own children
                        // stay under them.
                        IList<Int64> currentCategoryChildrenIds = categoryToDelete.Children.Select(c => c.CategoryId).ToList();
                        for (int i = 0; i < currentCategoryChildrenIds.Count; i++)
                        {
                            // Children the repository cannot find are skipped.
                            Category categoryToUpdate = _repositoryManager.CategoryRepository.GetCategory(currentCategoryChildrenIds[i]);
                            if (categoryToUpdate != null)
                            {
                                categoryToUpdate.ParentCategoryId = parentCategoryId;
                                _repositoryManager.CategoryRepository.UpdateCategory(categoryToUpdate);
                            }
                        }

                        // Children are reattached before this check, so they stay under their new
                        // parent even when the category itself is not deleted.
                        if (deleteIsSuccessfull == true)
                        {
                            if (worker != null)
                            {
                                this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Category;
                                // Progress goes from 0 straight to 100 around the single delete
                                // call.
                                worker.ReportProgress(0);
                            }
                            _repositoryManager.CategoryRepository.DeleteCategory(categoryToDelete);
                            if (worker != null)
                            {
                                this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Category;
                                worker.ReportProgress(100);
                            }
                        }
                        else
                        {
                            // Shown when at least one UpdateItem call returned false.
                            MessageBoxInvoker.Instance.ShowError(StringResource.Error_Category_CanNotDelete, StringResource.Close);
                        }
                    }
                    else
                    {
                        // Shown when the category could not be read back from the repository.
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Category_CanNotDelete, StringResource.Close);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Category_CanNotDelete, StringResource.Error_Details, e.Message, StringResource.Close);
            }
        }

        /// <summary>
        /// Loads only the firm's top-level categories, leaving out the default category, and wraps
        /// each in a tree node.
        /// </summary>
        public void UpdateCategoryList()
        {
            _firstGeneration.Clear();
            this._categoryFilter = new CategoryFilter();
            this._categoryFilter.FirmId = CurrentFirm.FirmId;
            this._categoryFilter.ParentCategoryId = null;
            this._categoryFilter.IncludeDefaultCategory = false;
            IList<Category> filteringResult = _repositoryManager.CategoryRepository.GetCategories(this._categoryFilter);

            foreach (var category in filteringResult)
            {
                _firstGeneration.Add(new CategoryViewModelForTreeView(category));
            }

            // Every second-level node is expanded, so the tree opens showing the top level plus
            // one level of children.
            foreach (CategoryViewModelForTreeView categoryViewModelForTreeView in _firstGeneration)
            {
                var secondVM = categoryViewModelForTreeView.ChildrenCategoryViewModelForTreeView;

                foreach (CategoryViewModelForTreeView categoryViewModelForTreeViewSecondLevel in secondVM)
                {
                    categoryViewModelForTreeViewSecondLevel.IsExpanded = true;
                }
            }
            // Clearing the selection disables Edit and Delete until the user picks a category
            // again.
            SelectedCategory = null;
        }

        /// <summary>
        /// For each category found in CategoryList, removes and reinserts it at the same index, so
        /// the collection raises remove and add notifications and bound views redraw that entry.
        /// </summary>
        public void UpdateCategorys(ref List<Category> categoriesToUpdate)
        {
            foreach (Category category in categoriesToUpdate)
            {
                // IndexOf relies on Category equality; categories not in the list give -1 and are
                // skipped.
                int index = this._categories.IndexOf(category);

                if (index > -1 && index < this._categories.Count)
                {
                    _categories.Remove(category);
                    _categories.Insert(index, category);
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Receives CategoryAdded through the constructor subscription; the handler body does no
        /// work.
        /// </summary>
        void OnCategoryAddition(object sender, CategoryAddedEventArgs e)
        {

        }

        /// <summary>
        /// Receives CategoryUpdated through the constructor subscription; the handler body does no
        /// work.
        /// </summary>
        void OnCategoryUpdated(object sender, CategoryUpdatedEventArgs e)
        {

        }

        /// <summary>
        /// Receives CategoryDeleted through the constructor subscription; the handler body does no
        /// work.
        /// </summary>
        void OnCategoryDeleted(object sender, CategoryDeletedEventArgs e)
        {

        }
        #endregion
    }
}
