/*
 * Event data carrying the extra charge that was deleted; the reference is fixed at construction
 * and cannot be replaced by handlers.
 */
using System;

using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ExtraChargeDeletedEventArgs : EventArgs
    {
        public ExtraChargeDeletedEventArgs(ExtraCharge deletedExtraCharge)
        {
            DeletedExtraCharge = deletedExtraCharge;
        }

        public ExtraCharge DeletedExtraCharge { get; private set; }

    }
}
