/*
 * Stores and reads fiscal-year records (FYInfo) through a LINQ to SQL StoreAssistantDataContext.
 * Every method opens its own context from the base ConnectionString, so the methods share no data
 * context or tracked entities. Writes stamp the date-times and copy state between the caller's
 * object and the tracked entity with CloneFrom. They then submit, and raise FYInfoAdded or
 * FYInfoUpdated only after the submit succeeds. Reads use Single or SingleOrDefault and turn the
 * empty-sequence exception into a null result. Other failures go to the overridden
 * HandleException, which maps two known database constraint messages to user-facing errors and
 * passes the rest to the base class.
 */
#region ADD YOUR USINGS BELOW
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
#endregion

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    public class FYInfoRepository : RepositoryBase
    {
        #region Events
        /// <summary>
        /// Raised after AddFYInfo submits; it carries the newly inserted entity, not the object the
        /// caller passed in.
        /// </summary>
        public event EventHandler<FYInfoAddedEventArgs>     FYInfoAdded;
        /// <summary>
        /// Raised after UpdateFYInfo submits; it carries the caller's object after it has been
        /// refreshed from the stored entity.
        /// </summary>
        public event EventHandler<FYInfoUpdatedEventArgs>   FYInfoUpdated;
        #endregion

        #region Constructor
        public FYInfoRepository()
        {
        }
        #endregion

        #region Repository Methods
        #region AddFYInfo
        /// <summary>
        /// Add specified FYInfo into the data store. 
        /// Passed FYInfo object's state will also be changed accordingly. 
        /// </summary>
        /// <param name="fYInfo">FYInfo object</param>
        /// <returns>True if FYInfo is successfuly added into repository, false otherwise.</returns>
        public bool AddFYInfo(ref FYInfo fYInfo)
        {
            // Stays false unless the submit completes; a failure inside the try goes to
            // HandleException and comes back as false rather than being rethrown.
            bool result             = false;

            // A null argument throws before any data context is created, whereas database failures
            // never escape this method as exceptions.
            if (fYInfo == null)
            {
                throw new ArgumentNullException("fYInfo");
            }

            StoreAssistantDataContext storeAssistantDataContext  = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Both stamps are set on the caller's object first, so that CloneFrom carries them
                // into the entity that is inserted.
                fYInfo.CreationDateTime              = System.DateTime.Now;
                fYInfo.EditionDateTime               = System.DateTime.Now;
                
                // A fresh entity is inserted instead of the caller's object, so the object passed
                // in is never attached to this data context.
                FYInfo newFYInfo                     = new FYInfo();

                newFYInfo.CloneFrom(ref fYInfo);

                storeAssistantDataContext.FYInfos.InsertOnSubmit(newFYInfo);

                storeAssistantDataContext.SubmitChanges();

                // After SubmitChanges, the inserted entity's state is copied back into the
                // caller's object, which is why the parameter is passed by ref.
                fYInfo.CloneFrom(ref newFYInfo);
                    

                result                               = true;

                // If subscribers are available for this event, then raise it.
                if (FYInfoAdded != null)
                {
                    // The event fires after result is already true, so an exception thrown by a
                    // subscriber is caught below and reported, yet the method still returns true.
                    FYInfoAdded(this, new FYInfoAddedEventArgs(newFYInfo));
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }

            return result;
        }
        #endregion

        #region UpdateFYInfo
        /// <summary>
        /// Update an existing FYInfo 
        /// </summary>
        /// <param name="fYInfo">FYInfo object with new properties</param>
        /// <returns>True if FYInfo is successfuly updated, false otherwise. </returns>
        public bool UpdateFYInfo(FYInfo fYInfo)
        {
            bool result                             = false;

            if (fYInfo == null)
            {
                throw new ArgumentNullException("fYInfo");
            }

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                /* We are using Single LinQ operation to make sure that this operation will 
                 * returns only one FYInfo object */
                FYInfo existingFYInfo                        = (from f in storeAssistantDataContext.FYInfos
                                                                where f.FYInfoId == fYInfo.FYInfoId
                                                                select f).SingleOrDefault();

                // SingleOrDefault yields null when no row has this FYInfoId, so an unknown id
                // returns false without raising an event or reporting anything. A duplicate id
                // throws and reaches the outer catch.
                if (existingFYInfo != null)
                {
                    try
                    {
                        // Only the edition stamp is refreshed here. CloneFrom then copies the
                        // caller's values onto the tracked entity so SubmitChanges writes them.
                        fYInfo.EditionDateTime          = DateTime.Now;
                        
                        existingFYInfo.CloneFrom(ref fYInfo);

                        storeAssistantDataContext.SubmitChanges();

                        fYInfo.CloneFrom(ref existingFYInfo);

                        result                          = true;

                        // If subscribers are available for this event, then raise it.
                        if (FYInfoUpdated != null)
                        {
                            FYInfoUpdated(this, new FYInfoUpdatedEventArgs(fYInfo));
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures while copying, submitting or in an FYInfoUpdated handler are
                        // handled here, so the outer catch only receives errors from the lookup
                        // query.
                        HandleException(exception);
                    }

                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }

            return result;
        }
        #endregion

        #region FYInfoExists
        /// <summary>
        /// Checks whether FYInfo exists with given FYInfoId.
        /// </summary>
        /// <param name="fYInfoId">FYInfoId of FYInfo</param>
        /// <returns>True if FYInfo exists, false otherwise. </returns>
        public bool FYInfoExists(long fYInfoId)
        {
            bool result                                   = false;

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Gives true only when exactly one row has this id. No row gives null and false;
                // more than one makes SingleOrDefault throw, which goes to HandleException and
                // leaves false.
                FYInfo existingFYInfo                        = (from f in storeAssistantDataContext.FYInfos
                                                                where f.FYInfoId == fYInfoId
                                                                select f).SingleOrDefault();

                if (existingFYInfo != null)
                {
                    result = true;
                }
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    result = false;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return result;
        }
        #endregion

        #region GetFYInfo
        /// <summary>
        /// Get FYInfo with given FYInfoId
        /// </summary>
        /// <param name="fYInfoId">FYInfoId of FYInfo to retrieve.</param>
        /// <returns>FYInfo with given FYInfoId if exists, null otherwise</returns>
        public FYInfo GetFYInfo(long fYInfoId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                /* We are using Single LinQ operation to make sure that this operation will 
                 * returns only one FYInfo object */
                var fYInfo                                   = (from u in storeAssistantDataContext.FYInfos
                                                                where u.FYInfoId == fYInfoId
                                                                select u).Single();

                return fYInfo;
            }
            catch (Exception exception)
            {
                // Single throws with this message when no row matches, so an unknown id returns
                // null without a report. The check matches on the exception's message text. A
                // duplicate match throws with a different message, goes to HandleException and
                // also ends in null.
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return null;
        }
        #endregion

        #region GetPreviousFYInfo
        /// <summary>
        /// Returns the FYInfo of the same Firm whose FYStartYear is one less than that of the given
        /// record. It returns null when either the given id or that earlier year is not found.
        /// </summary>
        public FYInfo GetPreviousFYInfo(long fYInfoId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                var fYInfo              = (from u in storeAssistantDataContext.FYInfos
                                           where u.FYInfoId == fYInfoId
                                           select u).Single();
                

                // All fiscal years of the firm are loaded into a list, and the year step is then
                // filtered in memory.
                var preFYInfos          = (from fy in storeAssistantDataContext.FYInfos
                                           where fy.Firm.Equals(fYInfo.Firm)
                                           select fy).ToList();

                // Example: a record with FYStartYear 12 selects the firm's record with FYStartYear
                // 11. If none exists, Single throws the empty-sequence exception and the method
                // returns null.
                var preFYInfo           = preFYInfos.Where(fy => fy.FYStartYear == fYInfo.FYStartYear - 1).Single();

                return preFYInfo;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return null;
        }
        #endregion

        #region GetNextFYInfo
        /// <summary>
        /// Works like GetPreviousFYInfo but looks one start year ahead: FYStartYear 12 finds the
        /// firm's record with FYStartYear 13, and a missing next year returns null.
        /// </summary>
        public FYInfo GetNextFYInfo(long fYInfoId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                var fYInfo              = (from u in storeAssistantDataContext.FYInfos
                                           where u.FYInfoId == fYInfoId
                                           select u).Single();


                var nextFYInfos          = (from fy in storeAssistantDataContext.FYInfos
                                            where fy.Firm.Equals(fYInfo.Firm)
                                            select fy).ToList();

                var nextFYInfo           = nextFYInfos.Where(fy => fy.FYStartYear == fYInfo.FYStartYear + 1).Single();

                return nextFYInfo;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return null;
        }
        #endregion

        #region GetDefaultFYInfoOfFirm
        /// <summary>
        /// Get Default FYInfo of a firm
        /// </summary>
        /// <param name="firmId">FirmId</param>
        /// <returns>FYInfo with given firmId if exists, null otherwise</returns>
        public FYInfo GetDefaultFYInfoOfFirm(long firmId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            // One record per firm is expected to have IsDefault set. None returns null; two or
            // more make Single throw, which goes to HandleException and also returns null.
            try
            {
                /* We are using Single LinQ operation to make sure that this operation will 
                 * returns only one FYInfo object */
                FYInfo fYInfo                               = (from f in storeAssistantDataContext.FYInfos
                                                               where (f.FirmId == firmId)
                                                                && (f.IsDefault == true)
                                                               select f).Single();

                return fYInfo;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return null;
        }
        #endregion

        #region GetCount
        /// <summary>
        /// Get count of FYInfo with given firmId
        /// </summary>
        /// <param name="firmId">Firm Id</param>
        /// <returns>Count if such FYInfo exist, 0 otherwise</returns>
        public long GetCount(long firmId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Count runs as a database query and gives 0 when the firm has no records, so an
                // empty result never passes through the catch.
                var fYInfoCount                             = (from f in storeAssistantDataContext.FYInfos
                                                               where (f.FirmId == firmId)
                                                               select f).Count();

                return fYInfoCount;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return 0;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return 0;
        }
        #endregion

        #region GetFYInfos
        /// <summary>
        /// Get collection of FYInfo through given FYInfoFilter
        /// </summary>
        /// <param name="fYInfoFilter">FYInfoFilter</param>
        /// <returns>List of FYInfos</returns>
        public IList<FYInfo> GetFYInfos(FYInfoFilter fYInfoFilter)
        {
            // Only the filter's FirmId takes part in the query.
            if (fYInfoFilter == null)
            {
                throw new ArgumentNullException("fYInfoFilter");
            }
            
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // A firm with no records yields an empty list; null comes back only after an
                // exception has been caught.
                var filteredFYInfos                         = (from f in storeAssistantDataContext.FYInfos
                                                               where (f.FirmId == fYInfoFilter.FirmId)
                                                               select f).ToList();

                return filteredFYInfos;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    HandleException(exception);
                }
            }

            return null;
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// A message starting with the named unique-key violation is shown as an already-exists
        /// error. A message naming the creation/edition date-time check constraint is reported
        /// through ReportException. Everything else goes to RepositoryBase.HandleException.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_FYInfos_FYStartYear_FirmId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_FYInfo_FYAlreadyExists, StringResource.Close);
            }
            else if (ex.Message.Contains("FYInfos_CK_CreationDateTime_EditionDateTime"))
            {
                // ReportException puts the exception's own message into the error box it shows.
                ex.ReportException(StringResource.FYInfo + GlobalUtilities.Space + StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
            }
            else
            {
                base.HandleException(ex);
            }
        }
        #endregion

        #region IRepository Members
        /// <summary>
        /// Has nothing to release, because each repository method creates its data context locally.
        /// </summary>
        public void OnDispose()
        {
        }
        #endregion
    }
}
