/*
 * Event argument classes for added, updated and deleted item variety distribution details. Each
 * one wraps the affected ItemVarietyDistributionDetail, set once in its constructor, so handlers
 * can read it without swapping it for another object.
 */
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    #region ItemVarietyDistributionDetail Added Event
    public class ItemVarietyDistributionDetailAddedEventArgs : System.EventArgs 
    {

        public ItemVarietyDistributionDetailAddedEventArgs(ItemVarietyDistributionDetail newItemVarietyDistributionDetail)
        {
            NewItemVarietyDistributionDetail = newItemVarietyDistributionDetail;
        }
        /// <summary>
        /// The constructor stores whatever reference it is given, null included, and the private
        /// setter keeps it fixed from then on.
        /// </summary>
        public ItemVarietyDistributionDetail NewItemVarietyDistributionDetail { get; private set; }

    }
    #endregion

    #region ItemVarietyDistributionDetail Updated Event
    public class ItemVarietyDistributionDetailUpdatedEventArgs : System.EventArgs 
    {

        public ItemVarietyDistributionDetailUpdatedEventArgs(ItemVarietyDistributionDetail updatedItemVarietyDistributionDetail)
        {
            UpdatedItemVarietyDistributionDetail = updatedItemVarietyDistributionDetail;
        }
        public ItemVarietyDistributionDetail UpdatedItemVarietyDistributionDetail { get; private set; }

    }
    #endregion

    #region ItemVarietyDistributionDetail Deleted Event
    public class ItemVarietyDistributionDetailDeletedEventArgs : System.EventArgs 
    {

        public ItemVarietyDistributionDetailDeletedEventArgs(ItemVarietyDistributionDetail deletedItemVarietyDistributionDetail)
        {
            DeletedItemVarietyDistributionDetail = deletedItemVarietyDistributionDetail;
        }
        /// <summary>
        /// Handlers get the same object reference that was passed in, not a copy, so any change
        /// they make to it is visible to the code that raised the event.
        /// </summary>
        public ItemVarietyDistributionDetail DeletedItemVarietyDistributionDetail { get; private set; }

    }
    #endregion
}
