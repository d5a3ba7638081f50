using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the vendor after its update. It is set only in the constructor.
    /// </summary>
    public class VendorUpdatedEventArgs : EventArgs
    {
        public VendorUpdatedEventArgs(Vendor updatedVendor)
        {
            UpdatedVendor = updatedVendor;
        }

        public Vendor UpdatedVendor
        {
            get;
            private set;
        }
    }
}
