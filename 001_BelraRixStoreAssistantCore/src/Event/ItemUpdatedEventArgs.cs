/*
 * Carries the Item after an update to event handlers; its property is set only by the constructor.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ItemUpdatedEventArgs : EventArgs
    {
        public ItemUpdatedEventArgs(Item updatedItem)
        {
            UpdatedItem = updatedItem;
        }

        public Item UpdatedItem { get; private set; }
    }
}
