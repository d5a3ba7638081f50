using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the tax that was added. It is set only in the constructor.
    /// </summary>
    public class TaxAddedEventArgs : EventArgs
    {
        public TaxAddedEventArgs(Tax newTax)
        {
            NewTax = newTax;
        }

        public Tax NewTax
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the tax after its update. It is set only in the constructor.
    /// </summary>
    public class TaxUpdatedEventArgs : EventArgs
    {
        public TaxUpdatedEventArgs(Tax updatedTax)
        {
            UpdatedTax = updatedTax;
        }

        public Tax UpdatedTax
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the tax that was deleted. It is set only in the constructor.
    /// </summary>
    public class TaxDeletedEventArgs : EventArgs
    {
        public TaxDeletedEventArgs(Tax deletedTax)
        {
            DeletedTax = deletedTax;
        }

        public Tax DeletedTax
        {
            get;
            private set;
        }
    }
}
