/*
 * Carries the discount that has just been deleted to subscribers of a delete notification; the
 * value is fixed at construction.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class DiscountDeletedEventArgs : EventArgs
    {
        public DiscountDeletedEventArgs(Discount deletedDiscount)
        {
            this.DeletedDiscount = deletedDiscount;
        }

        public Discount DeletedDiscount
        {
            get;
            private set;
        }
    }
}
