using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Filter
{
    /// <summary>
    /// Builds the Category query for one firm. It can hide the default category, and it limits
    /// results to children of one parent, to top-level categories (ParentCategoryId null), or not
    /// at all (ParentCategoryId 0: every category at every depth, as "All" wants).
    /// </summary>
    public class CategoryFilter
    {
        #region Public Methods

        /// <summary>
        /// _nonEditableProperties is assigned, not copied, so both filters share one list.
        /// </summary>
        public void CloneFrom(ref CategoryFilter srcCategoryFilter)
        {
            FirmId = srcCategoryFilter.FirmId;
            ParentCategoryId = srcCategoryFilter.ParentCategoryId;
            IncludeDefaultCategory = srcCategoryFilter.IncludeDefaultCategory;
            _nonEditableProperties = srcCategoryFilter._nonEditableProperties;
        }

        #endregion

        #region Public Properties

        public long FirmId { get; set; }

        public long? ParentCategoryId { get; set; }

        public bool IncludeDefaultCategory
        {
            get { return _includeDefaultCategory; }

            set { _includeDefaultCategory = value; }
        }

        public Expression<Func<Category, bool>> Predicate
        {
            get
            {
                Expression<Func<Category, bool>> predicate = PredicateBuilder.Make<Category>(c => c.FirmId == FirmId);

                // DEFAULT CATEGORY CHECK
                if (!_includeDefaultCategory)
                {
                    predicate = predicate.And<Category>(c => c.CategoryName != StringResource.DefaultCategoryName);
                }

                // Null means top level, as the category tree wants; 0 (the id of "All") means any
                // parent, so every category of the firm at every depth is selected.
                if (ParentCategoryId != null && ParentCategoryId != 0)
                {
                    // The lambda captures this filter, so ParentCategoryId is read when the query
                    // is translated.
                    predicate = predicate.And<Category>(c => c.ParentCategoryId == ParentCategoryId);
                }
                else if (ParentCategoryId == null)
                {
                    predicate = predicate.And<Category>(c => c.ParentCategoryId == null);
                }

                return predicate;
            }
        }

        #endregion

        #region Private Variables

        private bool _includeDefaultCategory;
        private List<string> _nonEditableProperties = new List<string>();

        #endregion
        
    }
}
