/*
 * Event data carrying the extra charge that was added; it is set once in the constructor and
 * cannot be replaced by handlers.
 */
using System;

using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ExtraChargeAddedEventArgs : EventArgs
    {
        public ExtraChargeAddedEventArgs(ExtraCharge newExtraCharge)
        {
            NewExtraCharge = newExtraCharge;
        }

        public ExtraCharge NewExtraCharge { get; private set; }

    }
}
