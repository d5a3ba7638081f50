/*
 * Keeps a reference to the caller's stock alert filter and rewrites that filter's CategoryIds each
 * time SelectedCategory is set, so the filter always reflects the current selection.
 * SetDefaultValues runs the same setter with a new "All" category. Disposing the view model also
 * disposes the repository manager it was given.
 */
using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model for the stock alert filter. The chosen category is written into the filter's
    /// category ids; "All" leaves them empty, which the repository reads as every category.
    /// </summary>
    public class StockAlertFilterViewModel : WorkspaceViewModel
    {
        #region Fields
        private StockAlertFilter _stockAlertFilter;
        private readonly RepositoryManager _repositoryManager;

        private Category _selectedCategory = null;
        #endregion

        #region Constructor
        /// <summary>
        /// The filter object is stored as passed in, so every later selection edits the caller's
        /// own filter instance.
        /// </summary>
        public StockAlertFilterViewModel(ref StockAlertFilter stockAlertFilter, RepositoryManager repositoryManager)
        {
            if (stockAlertFilter == null)
            {
                throw new ArgumentNullException("stockAlertFilter");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _stockAlertFilter = stockAlertFilter;
            _repositoryManager = repositoryManager;
        }
        #endregion

        #region Properties
        public Category SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");

                // A fresh list is built on every set and then replaces the old one, so ids from
                // the previous selection never remain.
                List<long> categoryIds = new List<long>();

                // "All" is recognised only by its name together with id 0; a null selection also
                // leaves the list empty, which means every category.
                if (SelectedCategory != null &&
                    !(SelectedCategory.CategoryName.Equals(StringResource.All) && SelectedCategory.CategoryId == 0))
                {
                    // For example, category 5 with ChildrenCategoryIds [7, 9] gives [5, 7, 9];
                    // only children listed in ChildrenCategoryIds are included.
                    categoryIds.Add(SelectedCategory.CategoryId);

                    foreach (long childCategoryId in SelectedCategory.ChildrenCategoryIds)
                    {
                        categoryIds.Add(childCategoryId);
                    }
                }

                _stockAlertFilter.CategoryIds = categoryIds;
            }
        }
        #endregion

        #region Public Method(s)
        /// <summary>
        /// Selects the "All" category, so every category of the firm is checked.
        /// </summary>
        public void SetDefaultValues()
        {
            Category allCategory = new Category();
            allCategory.CategoryName = StringResource.All;
            this.SelectedCategory = allCategory;
        }
        #endregion

        #region IDisposable Members
        protected override void OnDispose()
        {
            // The repository manager handed to the constructor is disposed here, so the caller
            // must not use it after this view model is disposed.
            _repositoryManager.Dispose();
        }
        #endregion
    }
}
