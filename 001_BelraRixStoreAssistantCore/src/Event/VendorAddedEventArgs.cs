using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the vendor that was added. It is set only in the constructor.
    /// </summary>
    public class VendorAddedEventArgs : EventArgs
    {
        public VendorAddedEventArgs(Vendor newVendor)
        {
            NewVendor = newVendor;
        }

        public Vendor NewVendor
        {
            get;
            private set;
        }
    }
}
