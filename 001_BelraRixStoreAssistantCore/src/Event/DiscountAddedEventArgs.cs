/*
 * Carries the discount that has just been added to subscribers of an add notification; the value
 * is fixed at construction.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class DiscountAddedEventArgs:EventArgs
    {
        public DiscountAddedEventArgs(Discount newDiscount)
        {
            this.NewDiscount = newDiscount;
        }

        public Discount NewDiscount
        {
            get;
            private set;
        }
    }
}
