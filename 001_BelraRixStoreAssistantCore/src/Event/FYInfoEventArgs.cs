using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the financial year that was added. It is set only in the constructor.
    /// </summary>
    public class FYInfoAddedEventArgs : EventArgs
    {
        public FYInfoAddedEventArgs(FYInfo newFYInfo)
        {
            NewFYInfo = newFYInfo;
        }

        public FYInfo NewFYInfo
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the financial year after its update. It is set only in the constructor.
    /// </summary>
    public class FYInfoUpdatedEventArgs : EventArgs
    {
        public FYInfoUpdatedEventArgs(FYInfo updatedFYInfo)
        {
            UpdatedFYInfo = updatedFYInfo;
        }

        public FYInfo UpdatedFYInfo
        {
            get;
            private set;
        }
    }
}
