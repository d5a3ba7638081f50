/*
 * Event data carrying a newly added Lot, fixed by the constructor because NewLot's setter is
 * private.
 */
namespace BelraRix.StoreAssistant.Core.Event
{
    using System;
    using BelraRix.StoreAssistant.Core.Model;
    public class LotAddedEventArgs : EventArgs
    {
        public LotAddedEventArgs(Lot newLot)
        {
            this.NewLot = newLot;
        }

        public Lot NewLot { get; private set; }
    }
}
