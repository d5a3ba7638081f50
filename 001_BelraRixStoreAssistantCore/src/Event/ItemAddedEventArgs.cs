/*
 * Carries the Item that was just added to event handlers; set once by the constructor.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class ItemAddedEventArgs : EventArgs
    {
        public ItemAddedEventArgs(Item newItem)
        {
            NewItem = newItem;
        }

        public Item NewItem { get; private set; }
    }
}
