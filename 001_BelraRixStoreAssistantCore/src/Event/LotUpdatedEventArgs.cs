/*
 * Event data carrying an updated Lot, fixed by the constructor because UpdatedLot's setter is
 * private.
 */
namespace BelraRix.StoreAssistant.Core.Event
{
    using System;
    using BelraRix.StoreAssistant.Core.Model;
    public class LotUpdatedEventArgs : EventArgs
    {
        public LotUpdatedEventArgs(Lot updatedLot)
        {
            this.UpdatedLot = updatedLot;
        }

        public Lot UpdatedLot { get; private set; }
    }
}
