using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Carries the variety value that was added. It is set only in the constructor.
    /// </summary>
    public class VarietyValueAddedEventArgs : EventArgs
    {
        public VarietyValueAddedEventArgs(VarietyValue newVarietyValue)
        {
            NewVarietyValue = newVarietyValue;
        }

        public VarietyValue NewVarietyValue
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the variety value after its update. It is set only in the constructor.
    /// </summary>
    public class VarietyValueUpdatedEventArgs : EventArgs
    {
        public VarietyValueUpdatedEventArgs(VarietyValue updatedVarietyValue)
        {
            UpdatedVarietyValue = updatedVarietyValue;
        }

        public VarietyValue UpdatedVarietyValue
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the variety value that was deleted. It is set only in the constructor.
    /// </summary>
    public class VarietyValueDeletedEventArgs : EventArgs
    {
        public VarietyValueDeletedEventArgs(VarietyValue deletedVarietyValue)
        {
            DeletedVarietyValue = deletedVarietyValue;
        }

        public VarietyValue DeletedVarietyValue
        {
            get;
            private set;
        }
    }
}
