using System;
using System.Linq;
using System.Data.Linq;

using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// This class represents repository and implements services related to IncentiveRate entity.
    /// </summary>
    public class IncentiveRateRepository : RepositoryBase
    {
        #region Events

        public event EventHandler<IncentiveRateAddedEventArgs> IncentiveRateAdded;
        public event EventHandler<IncentiveRateUpdatedEventArgs> IncentiveRateUpdated;
        public event EventHandler<IncentiveRateDeletedEventArgs> IncentiveRateDeleted;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs the object.
        /// </summary>
        public IncentiveRateRepository() : base() { }

        #endregion


        #region Methods

        /// <summary>
        /// Add new IncentiveRate object.
        /// </summary>
        /// <param name="incentiveRate">Incentive Rate object containing info regarding new Incentive Rate</param>
        /// <returns>Reports success</returns>
        public bool AddIncentiveRate(ref IncentiveRate incentiveRate)
        {
            bool success = false; // To return status

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Create IncentiveRate object and clone data
                IncentiveRate newIncentiveRate = new IncentiveRate();
                // The caller's object is copied into a fresh instance rather than inserted
                // directly, so the caller's instance is never attached to this short-lived data
                // context.
                newIncentiveRate.CloneFrom(ref incentiveRate);

                // Save new object
                dataContext.IncentiveRates.InsertOnSubmit(newIncentiveRate);
                dataContext.SubmitChanges();

                // Return the object by reference
                incentiveRate.CloneFrom(ref newIncentiveRate);

                // SUCCESS !!!
                success = true;

                // Raise event
                if (IncentiveRateAdded != null) IncentiveRateAdded(this, new IncentiveRateAddedEventArgs(newIncentiveRate));
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            // Return status
            return success;
        }

        /// <summary>
        /// Update an existing IncentiveRate object
        /// </summary>
        /// <param name="incentiveRate">Incentive Rate object containing info regarding existing Incentive Rate and updated object</param>
        /// <returns>Reports success</returns>
        public bool UpdateIncentiveRate(IncentiveRate incentiveRate)
        {
            bool success = false; // To return status

            if (incentiveRate == null) throw new ArgumentNullException("incentiveRate");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // The record is loaded into this context so that LINQ to SQL tracks it; only
                // changes made to a tracked instance are written by SubmitChanges.
                IncentiveRate updatedIncentiveRate = dataContext.IncentiveRates
                                        .Where(f => f.IncentiveRateId == incentiveRate.IncentiveRateId)
                                        .SingleOrDefault();

                // When no row has the given id nothing is saved, no event is raised and false is
                // returned without any exception.
                if (updatedIncentiveRate != null)
                {
                    try
                    {
                        // Update incentive rate with the data provided
                        updatedIncentiveRate.CloneFrom(ref incentiveRate);

                        // Save data
                        dataContext.SubmitChanges();

                        // Update's data with the saved incentive rate
                        incentiveRate.CloneFrom(ref updatedIncentiveRate);

                        // SUCCESS !!!
                        success = true;

                        // Raise event
                        if (IncentiveRateUpdated != null) IncentiveRateUpdated(this, new IncentiveRateUpdatedEventArgs(incentiveRate));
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

            // Return status
            return success;
        }

        /// <summary>
        /// Deletes IncentiveRate object
        /// </summary>
        /// <param name="incentiveRate">Incentive Rate object containing info regarding existing Incentive Rate</param>
        /// <returns>Reports success</returns>
        public bool DeleteIncentiveRate(IncentiveRate incentiveRate)
        {
            bool success = false; // To return status

            if (incentiveRate == null) throw new ArgumentNullException("incentiveRate");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                IncentiveRate deleteIncentiveRate = dataContext.IncentiveRates
                                        .Where(f => f.IncentiveRateId == incentiveRate.IncentiveRateId)
                                        .SingleOrDefault();
                // A missing row is treated as nothing to delete and returns false, so deleting the
                // same id twice yields true and then false.
                if (deleteIncentiveRate != null)
                {
                    try
                    {
                        // Mark object for deletion
                        dataContext.IncentiveRates.DeleteOnSubmit(deleteIncentiveRate);

                        // Save
                        dataContext.SubmitChanges();

                        // SUCCESS !!!
                        success = true;

                        // Raise event
                        if (IncentiveRateDeleted != null) IncentiveRateDeleted(this, new IncentiveRateDeletedEventArgs(incentiveRate));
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

            // Return status
            return success;
        }

        /// <summary>
        /// Gets IncentiveRate by IncentiveRateId
        /// </summary>
        /// <param name="incentiveRateId">IncentiveRateId of the IncentiveRate to be retrieved</param>
        /// <returns>IncentiveRate object containing data for the required Incentive Rate</returns>
        public IncentiveRate GetIncentiveRate(Int64 incentiveRateId)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                IncentiveRate incentiveRate = dataContext.IncentiveRates
                                        .Where(u => u.IncentiveRateId == incentiveRateId)
                                        .Single();
                return incentiveRate;
            }
            catch (Exception ex)
            {
                // Single throws InvalidOperationException with this exact text when no row
                // matches; the string test only holds where the framework reports messages in
                // English, so under another UI culture a missing id goes to HandleException
                // instead of returning null.
                if (ex.Message == "Sequence contains no elements") return null;
                HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Executes query for IncentiveRates to return selected columns
        /// </summary>
        /// <param name="incentiveRateFilter">Filter specifying columns to be retrieved, criteria for filtering column, sorting and paging</param>
        /// <returns>IncentiveRate object containing selected data for the required Incentive Rate</returns>
        public IncentiveRate GetIncentiveRate(IncentiveRateFilter incentiveRateFilter)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // The filter's predicate must match at most one row; it is applied on the server
                // as part of the query.
                IncentiveRate incentiveRate = dataContext.IncentiveRates
                    .Where(incentiveRateFilter.Predicate)
                    .Select(u => u)
                    .Single();
                return incentiveRate;
            }
            catch (Exception ex)
            {
                // Same text match as the id lookup: no match returns null, while more than one
                // match raises a different message and is passed to HandleException, after which
                // null is also returned.
                if (ex.Message == "Sequence contains no elements") return null;
                HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Gets count of IncentiveRates
        /// </summary>
        /// <returns>Count for IncentiveRates</returns>
        public Int64 GetCount()
        {
            Int64 count = 0;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Count is executed by the database as a single count query, so no rows are
                // loaded; zero is returned both for an empty table and after a failure.
                count = dataContext.IncentiveRates.Count();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return count;
        }

        /// <summary>
        /// All public methods route every failure here and then return their default result, so
        /// callers learn of a failure only through false, null or zero, never through an exception.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            // Check for known error
            //
            // CK_IncentiveRates_RateNonNegative
            if (ex.Message.Contains("CK_IncentiveRates_RateNonNegative")) { ex.ReportException(StringResource.Error_IncentiveRate_InvalidRate); return; }

            base.HandleException(ex);
        }

        public void OnDispose()
        {

        }

        #endregion
    }
}
