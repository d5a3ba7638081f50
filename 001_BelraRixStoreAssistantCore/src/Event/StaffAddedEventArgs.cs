using System;

using BelraRix.StoreAssistant.Core.Model; 

namespace BelraRix.StoreAssistant.Core.Event
{
    /// <summary>
    /// Represents the Event Arguments that go with StaffAdded event.
    /// </summary>
    public class StaffAddedEventArgs : EventArgs
    {
        #region Public Properties
        public Staff NewStaff { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the staff exactly as given, without a null check; it cannot be reassigned outside
        /// this class.
        /// </summary>
        public StaffAddedEventArgs(Staff newStaff)
        {
            this.NewStaff = newStaff;
        }
        #endregion
    }
}
