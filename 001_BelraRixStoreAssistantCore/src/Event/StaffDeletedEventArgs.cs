using System;

using BelraRix.StoreAssistant.Core.Model; 

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Represents the Event Arguments that go with StaffDeleted event.
    /// </summary>
    public class StaffDeletedEventArgs : EventArgs
    {
        #region Public Properties
        public Staff DeletedStaff { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the staff exactly as given, without a null check; it cannot be reassigned outside
        /// this class.
        /// </summary>
        public StaffDeletedEventArgs(Staff deletedStaff)
        {
            this.DeletedStaff = deletedStaff;
        }
        #endregion
    }
}
