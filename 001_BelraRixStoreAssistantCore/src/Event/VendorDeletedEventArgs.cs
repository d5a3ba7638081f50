/*
 * Carries a deleted Vendor as event data; the value is fixed once the object is constructed.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class VendorDeletedEventArgs : EventArgs
    {
        public VendorDeletedEventArgs(Vendor deletedVendor)
        {
            DeletedVendor = deletedVendor;
        }

        /// <summary>
        /// The private setter blocks outside changes; a null argument is stored unchecked.
        /// </summary>
        public Vendor DeletedVendor { get; private set; }
    }
}
