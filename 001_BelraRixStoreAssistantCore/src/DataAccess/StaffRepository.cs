/*
 * Stores and reads staff records through a LINQ to SQL data context. Each operation opens its own
 * StoreAssistantDataContext from ConnectionString, so no tracked state carries over between calls.
 * Add, update and delete raise their event only after SubmitChanges succeeds. When any step
 * throws, the error goes to the overridden HandleException, which turns known constraint
 * violations into user messages, and the method returns false or null instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    public class StaffRepository : RepositoryBase
    {
        #region Events
        public event EventHandler<StaffAddedEventArgs> StaffAdded;

        public event EventHandler<StaffUpdatedEventArgs> StaffUpdated;

        public event EventHandler<StaffDeletedEventArgs> StaffDeleted;
        #endregion

        #region Constructors
        public StaffRepository()
        {

        }
        #endregion

        #region Fuctions
        /// <summary>
        /// Works on a copy of the caller's object. The caller's timestamps are set first and copied
        /// into a fresh Staff, which the context inserts. After SubmitChanges the inserted object
        /// is copied back, so any values the context filled in on insert reach the caller's object.
        /// Returns true only when the insert was submitted; on failure the caller's object keeps
        /// the new timestamps.
        /// </summary>
        public bool AddStaff(ref Staff staff)
        {
            bool ret = false;

            

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                staff.CreationDateTime = DateTime.Now;
                staff.EditionDateTime = DateTime.Now;

                Staff newStaff = new Staff();
                newStaff.CloneFrom(ref staff);

                context.Staffs.InsertOnSubmit(newStaff);
                context.SubmitChanges();

                staff.CloneFrom(ref newStaff);
                ret = true;

                // Subscribers receive the inserted instance, not the caller's object.
                if (StaffAdded != null)
                {
                    StaffAdded(this, new StaffAddedEventArgs(newStaff));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return ret;
        }

        /// <summary>
        /// A null argument throws before any database access. When no stored row has the caller's
        /// StaffId, the method returns false with no error and no event.
        /// </summary>
        public bool UpdateStaff(Staff staff)
        {
            bool ret = false;

            if (staff == null)
            {
                throw new ArgumentNullException("staff");
            }

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                Staff dbStaff = context.Staffs.Where(f => f.StaffId == staff.StaffId).SingleOrDefault();

                if (dbStaff != null)
                {
                    try
                    {
                        // EditionDateTime is refreshed before the copy, so the stored edit time is
                        // the time of this call, while the other values CloneFrom copies overwrite
                        // the tracked row as given.
                        staff.EditionDateTime = DateTime.Now;

                        dbStaff.CloneFrom(ref staff);

                        context.SubmitChanges();

                        // Copies the submitted row back, so the caller sees what was stored.
                        staff.CloneFrom(ref dbStaff);
                        ret = true;

                        if (StaffUpdated != null)
                        {
                            StaffUpdated(this, new StaffUpdatedEventArgs(staff));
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

            return ret;
        }

        /// <summary>
        /// Deletes the row whose StaffId matches the caller's; a missing row yields false and no
        /// event. StaffDeleted carries the caller's object rather than the tracked row.
        /// </summary>
        public bool DeleteStaff(Staff staff)
        {
            bool ret = false;

            if (staff == null)
            {
                throw new ArgumentNullException("staff");
            }

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                Staff dbStaff = context.Staffs.Where(f => f.StaffId == staff.StaffId).SingleOrDefault();

                if (dbStaff != null)
                {
                    try
                    {
                        context.Staffs.DeleteOnSubmit(dbStaff);
                        context.SubmitChanges();
                        ret = true;

                        if (StaffDeleted != null)
                        {
                            StaffDeleted(this, new StaffDeletedEventArgs(staff));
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

            return ret;
        }


        /// <summary>
        /// SingleOrDefault throws when more than one row shares the id. That exception goes to
        /// HandleException, and the method reports false, the same as for a missing row.
        /// </summary>
        public bool StaffExists(long staffId)
        {
            bool booRet = false;

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                Staff staff = context.Staffs.Where(f => f.StaffId == staffId).SingleOrDefault();

                if (staff != null)
                {
                    booRet = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return booRet;
        }

        /// <summary>
        /// Single throws on an empty sequence; that case is recognised by its message text and
        /// returns null without showing an error. Any other failure, such as two matching rows,
        /// goes to HandleException and also ends in null.
        /// </summary>
        public Staff GetStaff(long staffId)
        {
            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                Staff ret = context.Staffs.Where(u => u.StaffId == staffId).Single();

                return ret;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }

                HandleException(ex);
            }

            return null;
        }
        #endregion

        #region Fuctions
        /// <summary>
        /// The filter's Predicate is translated by LINQ to SQL into the query, and results are
        /// ordered by StaffCode. No match gives an empty list; a failed query gives null after
        /// HandleException.
        /// </summary>
        public IList<Staff> GetStaffs(StaffFilter staffFilter)
        {
            if (staffFilter == null)
            {
                throw new ArgumentNullException("staffFilter");
            }

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                List<Staff> ret = context.Staffs.Where(staffFilter.Predicate).OrderBy(f => f.StaffCode)
                    .ToList();

                return ret;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }

                HandleException(ex);
            }

            return null;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Picks a reaction from the message text, checked in this order: the unique-key violations
        /// on staff name and on staff code show an error box, the two check-constraint names are
        /// reported with their own messages, and anything else goes to the base handler. Unique
        /// keys are matched by prefix, check constraints anywhere in the message.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if ((ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Staffs_StaffName_FirmId'")))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_StaffName_AlreadyExists,
                    StringResource.Close);
            }
            else
            {
                if ((ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Staffs_StaffCode_FirmId'")))
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_StaffCode_AlreadyExists,
                        StringResource.Close);
                }
                else
                {
                    if (ex.Message.Contains("Staffs_CK_CreationDateTime_EditionDateTime"))
                    {
                        // The text is built from three resource strings joined by
                        // GlobalUtilities.Space.
                        ExceptionExtension.ReportException(ex, StringResource.Staff + GlobalUtilities.Space 
                            + StringResource.Error_CanNotBeEdited_Partial +
                            GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
                    }
                    else
                    {
                        if (ex.Message.Contains("Staffs_CK_StaffCodeMustBeZeroOrGreater"))
                        {
                            ExceptionExtension.ReportException(ex, StringResource.Error_Staff_InvalidStaffCode);
                        }
                        else
                        {
                            base.HandleException(ex);
                        }
                    }
                }
            }
        }
        #endregion

        #region Garbage collection stuffs.
        public void OnDispose()
        {

        }
        #endregion
    }
}
