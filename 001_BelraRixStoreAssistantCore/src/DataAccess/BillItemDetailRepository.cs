/*
 * Persists BillItemDetail records through LINQ to SQL, opening a new StoreAssistantDataContext
 * from the inherited ConnectionString in every call, and raises an event after each successful
 * add, update or delete. The single-record methods look a row up by BillItemDetailId. The list
 * query chains the filter's predicates onto one IQueryable and reports progress through an
 * optional AdvBackgroundWorker. The two bulk methods build on these: UpdateBillItemDetails moves
 * every detail from one distribution detail id to another, and DeleteBillItemDetails removes, one
 * by one, all details tied to a lot's distribution details. Failures go to HandleException and
 * show up as false or null results, while null arguments throw ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Event;
using System.Collections;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// RepositoryBase supplies ConnectionString and the base HandleException used below.
    /// </summary>
    public class BillItemDetailRepository : RepositoryBase
    {
        public BillItemDetailRepository()
            : base()
        {
        }
        #region Home Made Events

        /// <summary>
        /// Handlers run synchronously on the calling thread, and only after SubmitChanges has
        /// succeeded; the Added event carries the inserted entity, while Updated and Deleted carry
        /// the caller's object.
        /// </summary>
        public event EventHandler<BillItemDetailAddedEventArgs> BillItemDetailAdded;
        public event EventHandler<BillItemDetailUpdatedEventArgs> BillItemDetailUpdated;
        public event EventHandler<BillItemDetailDeletedEventArgs> BillItemDetailDeleted;

        #endregion

        #region Methods
        /// <summary>
        /// Adds the BillItemDetail to the database
        /// </summary>
        public bool AddBillItemDetail(ref BillItemDetail billItemDetail)
        {
            bool success = false;
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // The caller's object is not attached to the context; a fresh entity is filled
                // from it and inserted instead.
                BillItemDetail databaseBillItemDetail = new BillItemDetail();

                databaseBillItemDetail.CloneFrom(ref billItemDetail);

                storeAssistantDataContext.BillItemDetails.InsertOnSubmit(databaseBillItemDetail);

                storeAssistantDataContext.SubmitChanges();

                // Copying back after the submit lets the caller's object, passed by ref, take on
                // whatever the entity holds after the insert.
                billItemDetail.CloneFrom(ref databaseBillItemDetail);

                success = true;

                if (BillItemDetailAdded != null)
                    BillItemDetailAdded(this, new BillItemDetailAddedEventArgs(databaseBillItemDetail));
            }
            catch (Exception e)
            {
                // A failed insert or submit leaves success false, and no event is raised.
                HandleException(e);
            }

            return success;
        }

        /// <summary>
        /// Updates the BillItemDetail in the database
        /// </summary>
        public bool UpdateBillItemDetail(BillItemDetail billItemDetail)
        {
            bool success = false;
            if (billItemDetail == null)
                throw new ArgumentNullException("billItemDetail");

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(
                ConnectionString);

            try
            {
                // SingleOrDefault returns null when no row has the id and throws when more than
                // one does; the outer catch handles that throw.
                BillItemDetail databaseBillItemDetail = storeAssistantDataContext.BillItemDetails
                    .Where(f => f.BillItemDetailId == billItemDetail.BillItemDetailId).SingleOrDefault();

                // A missing row is not treated as an error: the method returns false without
                // raising the event.
                if (databaseBillItemDetail != null)
                {
                    try
                    {
                        // The values are copied onto the entity this context tracks, so that
                        // SubmitChanges sees them as changes and writes them.
                        databaseBillItemDetail.CloneFrom(ref billItemDetail);

                        storeAssistantDataContext.SubmitChanges();

                        billItemDetail.CloneFrom(ref databaseBillItemDetail);

                        success = true;

                        if (BillItemDetailUpdated != null)
                            BillItemDetailUpdated(this, new BillItemDetailUpdatedEventArgs(billItemDetail));
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }

                }
            }
            catch (Exception e)
            {

                HandleException(e);
            }

            return success;
        }

        /// <summary>
        /// Deletes the BillItemDetail from the database.
        /// </summary>
        public bool DeleteBillItemDetail(BillItemDetail billItemDetail)
        {
            bool success = false;
            if (billItemDetail == null)
                throw new ArgumentNullException("billItemDetail");

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(
                ConnectionString);

            try
            {
                // DeleteOnSubmit works on an entity tracked by this context, so the row is
                // reloaded by id rather than using the caller's object.
                BillItemDetail databaseBillItemDetail = storeAssistantDataContext.BillItemDetails
                     .Where(f => f.BillItemDetailId == billItemDetail.BillItemDetailId).SingleOrDefault();

                if (databaseBillItemDetail != null)
                {
                    try
                    {
                        storeAssistantDataContext.BillItemDetails.DeleteOnSubmit(databaseBillItemDetail);

                        storeAssistantDataContext.SubmitChanges();

                        // success is set only after SubmitChanges returns, so a failed delete
                        // yields false and no event.
                        success = true;

                        if (BillItemDetailDeleted != null)
                            BillItemDetailDeleted(this, new BillItemDetailDeletedEventArgs(billItemDetail));
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                    }

                }
            }
            catch (Exception e)
            {

                HandleException(e);
            }

            return success;
        }

        /// <summary>
        /// Checks if the BillItemDetail already exists in the database
        /// </summary>
        public bool BillItemDetailExists(long billItemDetailId)
        {
            bool isPresent = false;

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(
                ConnectionString);

            try
            {
                // Same lookup as in the update; a query failure, including several rows with one
                // id, is handled and reported as not present.
                BillItemDetail databaseBillItemDetail = storeAssistantDataContext.BillItemDetails
                      .Where(f => f.BillItemDetailId == billItemDetailId).SingleOrDefault();

                if (databaseBillItemDetail != null)
                    isPresent = true;
            }
            catch (Exception e)
            {

                HandleException(e);
            }

            return isPresent;
        }

        /// <summary>
        /// Returns the BillItemDetail from the database
        /// </summary>
        public BillItemDetail GetBillItemDetail(long billItemDetailId)
        {
            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(
                ConnectionString);

            try
            {
                // Single throws when no row matches; the catch below turns that case into null.
                BillItemDetail billItemDetail = (from u in storeAssistantDataContext.BillItemDetails
                                      where u.BillItemDetailId == billItemDetailId
                                      select u).Single<BillItemDetail>();

                return billItemDetail;

            }
            catch (Exception e)
            {
                // The no-row case is recognised by the exception message and returns null without
                // calling HandleException; any other failure is handled and the method also
                // returns null.
                if (e.Message == "Sequence contains no elements")
                    return null;
                else
                    HandleException(e);
            }
            return null;
        }

        /// <summary>
        /// Gets a list of BillItemDetail from the database.
        /// </summary>
        /// <param name="backgroundWorker">BackgroundWorker to update the UI. Pass
        /// null to not update UI</param>
        public IList<BillItemDetail> GetBillItemDetails(BillItemDetailFilter billItemDetailFilter,
          ref AdvBackgroundWorker backgroundWorker)
        {
            if (billItemDetailFilter == null)
                throw new ArgumentNullException("billItemDetailFilter");

            StoreAssistantDataContext storeAssistantDataContext = new StoreAssistantDataContext(
               ConnectionString);

            List<BelraRix.StoreAssistant.Core.Model.BillItemDetail> lstBillItemDetail = new List<BelraRix.StoreAssistant.Core.Model.BillItemDetail>();

            try
            {
                int totalPredicates = billItemDetailFilter.Predicates.Count;
                // Each predicate step advances progress by an equal integer share of 100; with 4
                // predicates the share is 25, so the first predicate reports 25 and the loop
                // reports 50, 75 and 100.
                int progressIncrementBy = 100 / totalPredicates;

                int progress = progressIncrementBy;

                // The first predicate is applied without a null check; later ones are chained onto
                // the same IQueryable, which LINQ to SQL combines into one query that runs only at
                // ToList.
                System.Linq.IQueryable<BillItemDetail> result =
                    storeAssistantDataContext.BillItemDetails.Where(
                    billItemDetailFilter.Predicates[0]).Select(v => v);

                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(progress);
                }

                progress += progressIncrementBy;

                for (int i = 1; i < billItemDetailFilter.Predicates.Count; i++)
                {
                    // Null predicates after the first are skipped, but progress still advances for
                    // them.
                    if (billItemDetailFilter.Predicates[i] != null)
                        result = result.Where(billItemDetailFilter.Predicates[i]).Select(v => v);

                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(progress);
                    }

                    progress += progressIncrementBy;

                    // Cancellation returns the list while it is still empty; no query has run
                    // against the database at this point.
                    if (backgroundWorker != null && backgroundWorker.CancellationPending)
                    {
                        return lstBillItemDetail;
                    }
                }

                if (backgroundWorker != null)
                {
                    backgroundWorker.ReportProgress(progress);
                }

                // The database is queried here, once, with all chained predicates combined.
                lstBillItemDetail = result.ToList<BillItemDetail>();

                return lstBillItemDetail;
            }
            catch (Exception e)
            {
                if (e.Message == "Sequence contains no elements")
                    return null;
                else
                    HandleException(e);
            }
            return null;
        }

        public void UpdateBillItemDetails(long olditemVarietyDistributionDetailId, long newitemVarietyDistributionDetailId)
        {
            // The filter holds only the old distribution detail id, so the query returns the
            // details that currently point at it.
            BillItemDetailFilter itemVarietyDistributionDetailFilter = new BillItemDetailFilter();
            itemVarietyDistributionDetailFilter.ItemVarietyDistributionDetailIds.Add(olditemVarietyDistributionDetailId);
            AdvBackgroundWorker backgroundWorker = null;
            // Passing a null worker makes GetBillItemDetails skip all progress reporting and
            // cancellation checks; a null result from it is taken as an empty list.
            ObservableCollection<BillItemDetail> billItemDetails = new ObservableCollection<BillItemDetail>(GetBillItemDetails(itemVarietyDistributionDetailFilter, ref backgroundWorker) ?? new List<BillItemDetail>());
            for (int i = 0; i < billItemDetails.Count; i++)
            {
                // Each detail is reloaded by id and saved through UpdateBillItemDetail, which
                // raises BillItemDetailUpdated per row; a row deleted since the list query is
                // skipped, and the update's result is not checked.
                BillItemDetail billItemDetail = GetBillItemDetail(billItemDetails[i].BillItemDetailId);
                if (billItemDetail != null)
                {
                    billItemDetail.ItemVarietyDistributionDetailId = newitemVarietyDistributionDetailId;
                    UpdateBillItemDetail(billItemDetail);
                }
            }
        }

        public bool DeleteBillItemDetails(ref Lot lot, ref AdvBackgroundWorker backgroundWorker)
        {
            // Starting at true makes an empty result count as success.
            bool bSucceeded = true;
            int progress = 0;

            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(progress);
            }

            BillItemDetailFilter billItemDetailFilter = new BillItemDetailFilter();

            // Every distribution detail of the lot adds its id to one filter, so a single query
            // fetches all affected details.
            foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
            {
                billItemDetailFilter.ItemVarietyDistributionDetailIds.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
            }

            // 50 is reported once the filter is built; GetBillItemDetails then reports its own
            // values through the same worker before this method reports 100.
            progress = 50;
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(progress);
            }

            // As in UpdateBillItemDetails, a null list from the query is treated as empty, which
            // leaves bSucceeded true.
            ObservableCollection<BelraRix.StoreAssistant.Core.Model.BillItemDetail> billItemDetails = new ObservableCollection<BillItemDetail>(GetBillItemDetails(billItemDetailFilter, ref backgroundWorker) ?? new List<BillItemDetail>());

            for (int i = 0; i < billItemDetails.Count; i++)
            {
                // The first failed delete ends the loop and becomes the result; rows deleted
                // before it stay deleted, because each delete submits in its own context.
                if (!bSucceeded)
                {
                    break;
                }

                bSucceeded = DeleteBillItemDetail(billItemDetails[i]);
            }

            progress = 100;
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(progress);
            }

            return bSucceeded;
        }
        #endregion

        /// <summary>
        /// Passes the exception straight to RepositoryBase; every catch in this class goes through
        /// here.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            base.HandleException(ex);
        }
        #region IDisposable Members

        public void OnDispose()
        {
        }

        #endregion
    }
}
