/*
 * Creates, reads, updates and deletes User rows. Every call builds a fresh
 * StoreAssistantDataContext from the inherited ConnectionString, so no entity tracking is shared
 * between methods. Writes return a bool, and they raise UserAdded, UserUpdated or UserDeleted only
 * after SubmitChanges succeeds. Exceptions inside the try blocks are caught and sent to
 * HandleException rather than rethrown, and reads then fall back to null, 0 or false.
 * HandleException turns a duplicate user name into an error box and passes anything else to the
 * base class. A null argument to UpdateUser or DeleteUser is thrown as ArgumentNullException
 * before any try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using System.Windows;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Relies on RepositoryBase for ConnectionString and for the base HandleException it falls back
    /// to.
    /// </summary>
    public class UserRepository : RepositoryBase
    {
        #region Events

        /// <summary>
        /// This event is raised when a new User has been added.
        /// </summary>
        public event EventHandler<UserAddedEventArgs> UserAdded;

        /// <summary>
        /// This event is raised when a User has been updated.
        /// </summary>
        public event EventHandler<UserUpdatedEventArgs> UserUpdated;

        /// <summary>
        /// This event is raised when a User is deleted.
        /// </summary>
        public event EventHandler<UserDeletedEventArgs> UserDeleted;

        #endregion

        public UserRepository()
        {
        }

        /// <summary>
        /// Inserts the passed-in <paramref name="user"/> into the database.
        /// </summary>
        /// <param name="user"></param>
        /// <returns>true if the Insert was successful.</returns>
        public bool AddUser(ref User user)
        {
            // Stays false on any failure; a null user fails at the first assignment below and is
            // handled like any other exception.
            bool isInserted = false;
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                user.CreationDateTime = DateTime.Now;
                user.EditionDateTime = DateTime.Now;
                // The copy is inserted, so the caller's object stays detached and is refilled
                // from it after the insert, generated id included.
                User UserBackup = new User();
                UserBackup.CloneFrom(ref user);
                db.Users.InsertOnSubmit(UserBackup);
                db.SubmitChanges();

                user.CloneFrom(ref UserBackup);
                // Set before the event is raised, so an exception from a UserAdded handler still
                // goes to HandleException, but the method returns true.
                isInserted = true;
                if (UserAdded != null)
                {
                    UserAdded.Invoke(this, new UserAddedEventArgs(user));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isInserted;
        }

        /// <summary>
        /// Updates a User's values.
        /// </summary>
        /// <param name="user">The User (to be updated)</param>
        /// <returns>true if the User was updated successfully.</returns>
        public bool UpdateUser(User user)
        {
            bool isUpdated = false;

            // Checked outside the try blocks, so a null argument reaches the caller instead of
            // going through HandleException.
            if (user == null)
            { 
                throw new ArgumentNullException("user"); 
            }
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);           
            
            try
            {
                // SingleOrDefault gives null when no row has this id, and the method then returns
                // false without raising UserUpdated; two rows with the same id would throw here
                // and be handled by the outer catch.
                User userToBeUpdated = db.Users.Where(f => f.UserId == user.UserId).SingleOrDefault();
                if (userToBeUpdated != null)
                {
                    try
                    {
                        // The stamp is put on the caller's object before it is passed to CloneFrom
                        // on the row that db is tracking, which is the object SubmitChanges
                        // writes.
                        user.EditionDateTime = DateTime.Now;
                        userToBeUpdated.CloneFrom(ref user);
                        db.SubmitChanges();
                        user.CloneFrom(ref userToBeUpdated);
                        isUpdated = true;
                        if (UserUpdated != null)
                        {
                            UserUpdated.Invoke(this, new UserUpdatedEventArgs(user));
                        }
                    }
                    catch (Exception ex)
                    {
                        // This inner catch covers the copy, SubmitChanges and the UserUpdated
                        // handlers, while the outer catch covers the lookup; both end with
                        // isUpdated still false unless the failure came from a handler.
                        HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isUpdated;
        }

        /// <summary>
        /// The User to be deleted.
        /// </summary>
        /// <param name="user">The User (to be deleted)</param>
        /// <returns>true if the user was deleted successfully.</returns>
        public bool DeleteUser(User user)
        {
            bool isDeleted = false;

            if (user == null)
            { 
                throw new ArgumentNullException("user"); 
            }
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);           
            
            try
            {
                User userToBeDeleted = db.Users.Where(f => f.UserId == user.UserId).SingleOrDefault();
                // An id with no matching row returns false and raises no event.
                if (userToBeDeleted != null)
                {
                    try
                    {
                        db.Users.DeleteOnSubmit(userToBeDeleted);
                        db.SubmitChanges();
                        isDeleted = true;
                        if (UserDeleted != null)
                        {
                            // The event carries the caller's object, not the row fetched and
                            // removed here.
                            UserDeleted.Invoke(this, new UserDeletedEventArgs(user));
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isDeleted;
        }

        /// <summary>
        /// Checks if a User exists in the database.
        /// </summary>
        /// <param name="userId">Id of the user.</param>
        /// <returns>true if a matching User is found.</returns>
        public bool UserExists(long userId)
        {
            bool userExists = false;
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // A missing id gives null and so false; a duplicated id makes SingleOrDefault
                // throw, which is handled and also yields false.
                User matchilgUser = db.Users.Where(f => f.UserId == userId).SingleOrDefault();
                if (matchilgUser != null)
                {
                    userExists = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return userExists;
        }

        public User GetUser(long userId)
        {
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws when no row matches, and that case is recognised below by its
                // message text and returns null without calling HandleException.
                User user = db.Users.Where(u => u.UserId == userId).Single();
                return user;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    // Any other failure, such as more than one match, is handled and then falls
                    // through to the final return null.
                    HandleException(ex);
                }
            }
            return null;
        } 

        public User GetUser(string userName)
        {
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Looks up by UserName with the same Single and message-text handling as the id
                // overload, so an unknown name gives null.
                User user = db.Users.Where(u => u.UserName == userName).Single();
                return user;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(ex);
                }
            }
            return null;
        } 

        public long GetCount()
        {
            long totalUsersCount = 0;
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Count runs in the database and yields 0 for an empty table; after a handled
                // failure the result also stays 0, so the two cases look the same to the caller.
                totalUsersCount = db.Users.Count();
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return 0;
                }
                else
                {
                    HandleException(ex);
                }
            }
            return totalUsersCount;
        }

        public IList<long> GetAllUserIds()
        {
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // An empty table yields an empty list, so null from this method only follows a
                // caught exception.
                List<long> UserIds = db.Users.Select(f => f.UserId).ToList();
                return UserIds;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(ex);
                }
            }
            return null;
        }

        public string GetUserName(long userId)
        {
            string userName = "";
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Get The User Name
                userName = db.Users.Where(f => f.UserId == userId).Select(f => f.UserName).SingleOrDefault();
                // SingleOrDefault returns null when no user has this id, so an unknown id gives
                // null; a duplicated id throws, is handled and also gives null.
                return userName;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(ex);
                }
            }
            return null;
        } 

        /// <summary>
        /// Returns all the Users when no filtering criteria is given.
        /// </summary>
        /// <param name="filter">The filtering criteria.</param>
        /// <returns>Returns all the Users if the filter is null; otherwise null.</returns>
        public IList<User> GetUsers(UserFilter filter)
        {
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Only a null filter returns rows; the UserFilter's contents are never read, so
                // any non-null filter yields null.
                if (filter == null)
                {
                    return db.Users.Select(f => f).ToList();
                }
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(ex);
                }
            }
            return null ;
        }

        protected override void HandleException(Exception ex)
        {
            // Recognised by the leading text of the database error for the UK_Users_UserName
            // unique key. A duplicate name from AddUser or UpdateUser therefore shows the resource
            // error text with a Close label instead of reaching the base handler.
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Users_UserName'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_User_UserName_AlreadyExists, StringResource.Close);
            }
            else
            {
                base.HandleException(ex);
            }
        }

        #region IDispos Members
        public void OnDispose()
        {
        }
        #endregion
        
    }
}
