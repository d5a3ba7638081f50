/*
 * Event data carrying the extra charge that was updated; the reference is fixed at construction
 * and cannot be replaced by handlers.
 */
using System;

using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ExtraChargeUpdatedEventArgs : EventArgs
    {
        public ExtraChargeUpdatedEventArgs(ExtraCharge updatedExtraCharge)
        {
            UpdatedExtraCharge = updatedExtraCharge;
        }

        public ExtraCharge UpdatedExtraCharge { get; private set; }

    }
}
