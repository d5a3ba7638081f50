/*
 * Event data carrying a deleted Lot, fixed by the constructor because DeletedLot's setter is
 * private.
 */
namespace BelraRix.StoreAssistant.Core.Event
{
    using System;
    using BelraRix.StoreAssistant.Core.Model;
    public class LotDeletedEventArgs : EventArgs
    {
        public LotDeletedEventArgs(Lot deletedLot)
        {
            this.DeletedLot = deletedLot;
        }

        public Lot DeletedLot { get; private set; }
    }
}
