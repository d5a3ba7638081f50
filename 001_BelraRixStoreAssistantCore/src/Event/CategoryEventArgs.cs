/*
 * Event argument types for category additions, updates and deletions; each one wraps the Category
 * given to its constructor in a property that only the class itself can set. Handlers receive the
 * same object the raiser passed in, so changes made through it are visible to the raiser and to
 * the other subscribers.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Provides information about Added Category.
    /// </summary>
    public class CategoryAddedEventArgs : EventArgs
    {
        public CategoryAddedEventArgs(Category newCategory)
        {
            NewCategory = newCategory;
        }

        public Category NewCategory
        {
            get;
            // The private setter keeps the value fixed for outside code once construction is done.
            private set;
        }
    }

    /// <summary>
    /// Provides information about Updated Category.
    /// </summary>
    public class CategoryUpdatedEventArgs : EventArgs
    {
        public CategoryUpdatedEventArgs(Category updatedCategory)
        {
            UpdatedCategory = updatedCategory;
        }

        public Category UpdatedCategory
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Provides information about Deleted Category.
    /// </summary>
    public class CategoryDeletedEventArgs : EventArgs
    {
        public CategoryDeletedEventArgs(Category deletedCategory)
        {
            DeletedCategory = deletedCategory;
        }

        public Category DeletedCategory
        {
            get;
            private set;
        }
    }
}
