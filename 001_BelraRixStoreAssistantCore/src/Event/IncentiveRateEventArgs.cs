/*
 * Event argument types that each carry one IncentiveRate for an added, updated or deleted
 * notification; the rate is set once in the constructor and is read-only to handlers afterwards.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class IncentiveRateAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The argument is stored as given, with no null check; the private setter keeps it from
        /// changing after construction.
        /// </summary>
        public IncentiveRateAddedEventArgs(IncentiveRate newIncentiveRate)
        {
            this.NewIncentiveRate = newIncentiveRate;
        }

        public IncentiveRate NewIncentiveRate
        {
            get;
            private set;
        }
    }

    public class IncentiveRateUpdatedEventArgs : EventArgs
    {
        public IncentiveRateUpdatedEventArgs(IncentiveRate updatedIncentiveRate)
        {
            this.UpdatedIncentiveRate = updatedIncentiveRate;
        }

        public IncentiveRate UpdatedIncentiveRate
        {
            get;
            private set;
        }
    }

    public class IncentiveRateDeletedEventArgs : EventArgs
    {
        public IncentiveRateDeletedEventArgs(IncentiveRate deletedIncentiveRate)
        {
            this.DeletedIncentiveRate = deletedIncentiveRate;
        }

        public IncentiveRate DeletedIncentiveRate
        {
            get;
            private set;
        }
    }
}
