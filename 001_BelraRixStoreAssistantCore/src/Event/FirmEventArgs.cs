using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the firm that was added. It is set only in the constructor.
    /// </summary>
    public class FirmAddedEventArgs : EventArgs
    {
        public FirmAddedEventArgs(Firm newFirm)
        {
            NewFirm = newFirm;
        }

        public Firm NewFirm
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the firm after its update. It is set only in the constructor.
    /// </summary>
    public class FirmUpdatedEventArgs : EventArgs
    {
        public FirmUpdatedEventArgs(Firm updatedFirm)
        {
            UpdatedFirm = updatedFirm;
        }

        public Firm UpdatedFirm
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the firm that was deleted. It is set only in the constructor.
    /// </summary>
    public class FirmDeletedEventArgs : EventArgs
    {
        public FirmDeletedEventArgs(Firm deletedFirm)
        {
            DeletedFirm = deletedFirm;
        }

        public Firm DeletedFirm
        {
            get;
            private set;
        }
    }
}
