/*
 * Carries the removed Item to event handlers; the property is set only by the constructor.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ItemDeletedEventArgs : EventArgs
    {
        public ItemDeletedEventArgs(Item deletedItem)
        {
            DeletedItem = deletedItem;
        }

        public Item DeletedItem { get; private set; }
    }
}
