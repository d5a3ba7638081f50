/*
 * Carries the discount that has just been updated to subscribers of an update notification; the
 * value is fixed at construction.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class DiscountUpdatedEventArgs : EventArgs
    {
        public DiscountUpdatedEventArgs(Discount updatedDiscount)
        {
            this.UpdatedDiscount = updatedDiscount;
        }
        public Discount UpdatedDiscount
        {
            get;
            private set;
        }
    }
}
