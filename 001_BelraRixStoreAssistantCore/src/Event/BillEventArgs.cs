using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the bill that was added. It is set only in the constructor.
    /// </summary>
    public class BillAddedEventArgs : EventArgs
    {
        public BillAddedEventArgs(Bill newBill)
        {
            NewBill = newBill;
        }

        public Bill NewBill
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the bill after its update. It is set only in the constructor.
    /// </summary>
    public class BillUpdatedEventArgs : EventArgs
    {
        public BillUpdatedEventArgs(Bill updatedBill)
        {
            UpdatedBill = updatedBill;
        }

        public Bill UpdatedBill
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the bill that was deleted. It is set only in the constructor.
    /// </summary>
    public class BillDeletedEventArgs : EventArgs
    {
        public BillDeletedEventArgs(Bill deletedBill)
        {
            DeletedBill = deletedBill;
        }

        public Bill DeletedBill
        {
            get;
            private set;
        }
    }
}
