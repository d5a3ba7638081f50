using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Repository for categories. Each public method opens its own data context, and failures go
    /// through HandleException rather than reaching the caller. Moving a deleted category's items
    /// and children elsewhere is left to the caller.
    /// </summary>
    public class CategoryRepository : RepositoryBase
    {
        public CategoryRepository()
        {
        }

        #region Events

        public event EventHandler<CategoryAddedEventArgs> CategoryAdded;
        public event EventHandler<CategoryUpdatedEventArgs> CategoryUpdated;
        public event EventHandler<CategoryDeletedEventArgs> CategoryDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Stamps both timestamps on the caller's object, inserts a copy and copies the saved state
        /// back, so the caller gets the generated id. Returns false when the insert fails.
        /// </summary>
        public bool AddCategory(ref Category category)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                category.CreationDateTime = DateTime.Now;
                category.EditionDateTime = DateTime.Now;

                Category newCategory = new Category();

                newCategory.CloneFrom(ref category);

                db.Categories.InsertOnSubmit(newCategory);
                db.SubmitChanges();

                category.CloneFrom(ref newCategory);
                isSuccess = true;

                if (CategoryAdded != null)
                {
                    this.CategoryAdded(this, new CategoryAddedEventArgs(newCategory));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Refreshes the edition time and copies the caller's values onto the stored row. Returns
        /// false without raising an event when no row has the given id.
        /// </summary>
        public bool UpdateCategory(Category category)
        {
            bool isSuccess = false;

            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Category dbCategory = (from c in db.Categories
                                       where c.CategoryId == category.CategoryId
                                       select c).SingleOrDefault<Category>();

                if (dbCategory != null)
                {
                    try
                    {
                        category.EditionDateTime = DateTime.Now;

                        dbCategory.CloneFrom(ref category);
                        db.SubmitChanges();

                        category.CloneFrom(ref dbCategory);

                        isSuccess = true;

                        if (CategoryUpdated != null)
                        {
                            this.CategoryUpdated(this, new CategoryUpdatedEventArgs(category));
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Deletes the row with the category's id. The database removes the category's variety
        /// features with it. Returns false without raising an event when no row has the id.
        /// </summary>
        public bool DeleteCategory(Category category)
        {
            bool isSuccess = false;

            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Category dbCategory = (from c in db.Categories
                                       where c.CategoryId == category.CategoryId
                                       select c).SingleOrDefault<Category>();

                if (dbCategory != null)
                {
                    try
                    {
                        db.Categories.DeleteOnSubmit(dbCategory);
                        db.SubmitChanges();
                        isSuccess = true;

                        // The event carries the caller's object, because the deleted entity is no
                        // longer backed by a row.
                        if (CategoryDeleted != null)
                        {
                            this.CategoryDeleted(this, new CategoryDeletedEventArgs(category));
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns null when no row has the id.
        /// </summary>
        public Category GetCategory(long categoryId)
        {
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Category category = (from c in db.Categories
                                     where c.CategoryId == categoryId
                                     select c).SingleOrDefault<Category>();

                return category;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Applies the filter's predicate on the server. An empty match gives an empty list, not
        /// null. Null is returned only after a handled failure.
        /// </summary>
        public IList<Category> GetCategories(CategoryFilter categoryFilter)
        {
            if (categoryFilter == null)
            {
                throw new ArgumentNullException("categoryFilter");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                return (from c in db.Categories.Where(categoryFilter.Predicate) select c).ToList();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return null;
        }

        public void OnDispose()
        {
        }

        #endregion
    }
}
