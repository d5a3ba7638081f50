using System;

using BelraRix.StoreAssistant.Core.Model; 

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Represents the Event Arguments that go with StaffUpdated event.
    /// </summary>
    public class StaffUpdatedEventArgs : EventArgs
    {
        #region Public Properties
        public Staff UpdatedStaff { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the staff exactly as given, without a null check; it cannot be reassigned outside
        /// this class.
        /// </summary>
        public StaffUpdatedEventArgs(Staff updatedStaff)
        {
            this.UpdatedStaff = updatedStaff;
        }
        #endregion
    }
}
