/*
 * Database access for extra charges: adding, updating, deleting, fetching by id or by filter, and
 * counting rows. Each call opens its own StoreAssistantDataContext from the inherited
 * ConnectionString, so no tracked entities are shared between calls. Write methods report success
 * through their bool result and route exceptions to HandleException instead of throwing them. They
 * raise the matching event only after SubmitChanges succeeds. Null arguments to update and delete
 * are the exceptions that do reach the caller.
 */
#region NameSpaces

using System;
using System.Linq;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Properties;

#endregion

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    public class ExtraChargeRepository : RepositoryBase
    {
        public ExtraChargeRepository()
        {
        }

        #region Event Handlers

        /// <summary>
        /// Raised after a successful insert with the stored copy of the charge. The update and
        /// delete events likewise fire only on success, and each is invoked only when it has
        /// subscribers.
        /// </summary>
        public event EventHandler<ExtraChargeAddedEventArgs> ExtraChargeAdded;

        public event EventHandler<ExtraChargeUpdatedEventArgs> ExtraChargeUpdated;

        public event EventHandler<ExtraChargeDeletedEventArgs> ExtraChargeDeleted;

        #endregion

        #region Public Methods

        /// <summary>
        /// The caller's object is never attached to the context. Its values are cloned into a fresh
        /// entity, which is inserted and submitted, and that entity's state is cloned back through
        /// the ref parameter so the caller sees the values as they stand after SubmitChanges. On
        /// failure ret stays false and no event is raised.
        /// </summary>
        public bool AddExtraCharge(ref ExtraCharge extraCharge)
        {
            bool ret = false;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                ExtraCharge sExtraCharge = new ExtraCharge(); sExtraCharge.CloneFrom(ref extraCharge);
                dataContext.ExtraCharges.InsertOnSubmit(sExtraCharge);
                dataContext.SubmitChanges();
                extraCharge.CloneFrom( ref sExtraCharge );
                ret = true;

                if (this.ExtraChargeAdded != null)
                {
                    ExtraChargeAdded(this, new ExtraChargeAddedEventArgs(sExtraCharge));
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public bool UpdateExtraCharge(ExtraCharge extraCharge)
        {
            bool ret = false;

            if (extraCharge == null)
                throw new System.ArgumentNullException("extraCharge");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // SingleOrDefault gives null when no row has this id, and the method then returns
                // false without calling HandleException. More than one match throws and is handled
                // by the outer catch.
                ExtraCharge sExtraCharge = dataContext.ExtraCharges.Where(f => (f.ExtraChargeId == extraCharge.ExtraChargeId)).SingleOrDefault();

                if (sExtraCharge != null)
                {
                    // The inner catch covers failures while copying or submitting, and the outer
                    // catch covers failures of the lookup itself; both end with a false result.
                    try
                    {
                        sExtraCharge.CloneFrom(ref extraCharge);
                        dataContext.SubmitChanges();
                        extraCharge.CloneFrom(ref sExtraCharge);

                        ret = true;

                        if (this.ExtraChargeUpdated != null)
                        {
                            // Unlike the add event, this passes the caller's object, which by now
                            // holds the values copied back from the saved row.
                            ExtraChargeUpdated(this, new ExtraChargeUpdatedEventArgs(extraCharge));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }

                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public bool DeleteExtraCharge(ExtraCharge extraCharge)
        {
            bool ret = false;

            if (extraCharge == null)
                throw new System.ArgumentNullException("extraCharge");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // A missing row makes the delete a no-op that returns false. On success the event
                // carries the caller's object rather than the removed entity.
                ExtraCharge sExtraCharge = dataContext.ExtraCharges.Where(f => (f.ExtraChargeId == extraCharge.ExtraChargeId)).SingleOrDefault();

                if (sExtraCharge != null)
                {
                    try
                    {
                        dataContext.ExtraCharges.DeleteOnSubmit(sExtraCharge);
                        dataContext.SubmitChanges();
                        ret = true;

                        if (this.ExtraChargeDeleted != null)
                        {
                            ExtraChargeDeleted(this, new ExtraChargeDeletedEventArgs(extraCharge));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return ret;
        }

        public ExtraCharge GetExtraCharge(long extraChargeId)
        {

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // Single throws when no row matches. That case is recognised by its exception
                // message and returned as null without going through HandleException, while any
                // other failure is handled and also yields null.
                ExtraCharge extraCharge = dataContext.ExtraCharges.Where(u => u.ExtraChargeId == extraChargeId).Single();

                return extraCharge;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;

                this.HandleException(ex);
            }
            return null;
        }

        public ExtraCharge GetExtraCharge(ExtraChargeFilter extraChargeFilter)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // The filter's Predicate is applied to the query. More than one match makes Single
                // throw, and the result is then null after HandleException.
                ExtraCharge extraCharge = (from u in dataContext.ExtraCharges.Where(extraChargeFilter.Predicate) select u)
                    .Single();

                return extraCharge;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;

                this.HandleException(ex);
            }
            return null;
        }

        public long GetCount()
        {
            long count = 0;

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // A failed count is handled and reported as 0, the same value an empty table
                // gives.
                count = dataContext.ExtraCharges.Count();
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return count;
        }

        #endregion

        #region Internal Implementation

        /// <summary>
        /// No handling is added here, so every exception in this repository gets the base class
        /// behaviour.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            base.HandleException(ex);
        }

        public void OnDispose()
        {
        }

        #endregion
    }

}
