/*
 * Event argument types that carry one User each for added, updated and deleted notifications; each
 * value is fixed by its constructor and handlers can only read it.
 */
using System;
using BelraRix.StoreAssistant.Core.Model;

namespace BelraRix.StoreAssistant.Core.Event
{
    public class UserAddedEventArgs : EventArgs
    {
        /// <summary>
        /// No null check is made, so a handler gets a null NewUser if the raiser passes one.
        /// </summary>
        public UserAddedEventArgs(User newUser)
        {
            this.NewUser = newUser;
        }

        public User NewUser
        {
            get;
            private set;
        }
    }

    public class UserUpdatedEventArgs : EventArgs
    {
        public UserUpdatedEventArgs(User updatedUser)
        {
            this.UpdatedUser = updatedUser;
        }

        public User UpdatedUser
        {
            get;
            private set;
        }
    }

    public class UserDeletedEventArgs : EventArgs
    {
        public UserDeletedEventArgs(User deletedUser)
        {
            this.DeletedUser = deletedUser;
        }

        public User DeletedUser
        {
            get;
            private set;
        }
    }
}
