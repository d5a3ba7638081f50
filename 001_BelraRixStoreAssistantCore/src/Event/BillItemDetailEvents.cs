/*
 * Event argument classes for added, updated and deleted bill item details. Each constructor takes
 * the affected BillItemDetail and exposes it through a property with a private setter, so handlers
 * can read the detail but cannot replace it.
 */
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    #region billItemDetail Added Event
    public class BillItemDetailAddedEventArgs : System.EventArgs 
    {

        public BillItemDetailAddedEventArgs(BillItemDetail newBillItemDetail)
        {
            NewBillItemDetail = newBillItemDetail;
        }
        /// <summary>
        /// Set only by the constructor, which does no null check, so a null detail passes straight
        /// through to handlers.
        /// </summary>
        public BillItemDetail NewBillItemDetail { get; private set; }

    }
    #endregion

    #region billItemDetail Updated Event
    public class BillItemDetailUpdatedEventArgs : System.EventArgs 
    {

        public BillItemDetailUpdatedEventArgs(BillItemDetail updatedBillItemDetail)
        {
            UpdatedBillItemDetail = updatedBillItemDetail;
        }
        public BillItemDetail UpdatedBillItemDetail { get; private set; }

    }
    #endregion

    #region billItemDetail Deleted Event
    public class BillItemDetailDeletedEventArgs : System.EventArgs 
    {

        public BillItemDetailDeletedEventArgs(BillItemDetail deletedBillItemDetail)
        {
            DeletedBillItemDetail = deletedBillItemDetail;
        }
        public BillItemDetail DeletedBillItemDetail { get; private set; }

    }
    #endregion
}
