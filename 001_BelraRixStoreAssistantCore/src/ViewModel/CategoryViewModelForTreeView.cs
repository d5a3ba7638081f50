using System;
using System.Collections.ObjectModel;

using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// One node of a category tree: the category, a node for each of its sub-categories, and
    /// whether the node is expanded. The whole subtree is built when the node is created.
    /// </summary>
    public class CategoryViewModelForTreeView : ViewModelBase
    {
        #region Fields

        private readonly Category _category;
        private readonly ObservableCollection<CategoryViewModelForTreeView> _childrenCategoryViewModelForTreeView = new ObservableCollection<CategoryViewModelForTreeView>();
        private bool _isExpanded;

        #endregion

        #region Constructor

        public CategoryViewModelForTreeView(Category category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }
            _category = category;

            // Children come from the category's Children, so an unsaved node that only holds
            // categories added to it in memory shows those.
            foreach (Category child in _category.Children)
            {
                _childrenCategoryViewModelForTreeView.Add(new CategoryViewModelForTreeView(child));
            }
        }

        #endregion

        #region Properties

        public Category Category
        {
            get
            {
                return _category;
            }
        }

        public ObservableCollection<CategoryViewModelForTreeView> ChildrenCategoryViewModelForTreeView
        {
            get
            {
                return _childrenCategoryViewModelForTreeView;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value == _isExpanded)
                {
                    return;
                }
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        #endregion
    }
}
