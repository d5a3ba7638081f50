/*
 * Inserts, updates, deletes and looks up Lot rows, each call through a new
 * StoreAssistantDataContext built from ConnectionString, and raises LotAdded, LotUpdated or
 * LotDeleted only after SubmitChanges succeeds. Exceptions are caught and passed to
 * HandleException, which maps known check-constraint names found in the message to localized
 * reports and hands anything else to the base class; once it returns, the method returns false,
 * null or an empty list. GetLots chains filter predicates into one query while reporting progress.
 * TransferLotsWithinVendors combines GetLots, GetLot and UpdateLot to move matching lots to
 * another vendor one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Encapsulates all the CRUD operations associated to Lot Class
    /// </summary>
    public class LotRepository : RepositoryBase
    {
        #region Events

        /// <summary>
        /// Raises every time when a new lot is added
        /// </summary>
        public event EventHandler<LotAddedEventArgs> LotAdded;

        /// <summary>
        /// Raises every time when a lot is updated
        /// </summary>
        public event EventHandler<LotUpdatedEventArgs> LotUpdated;

        /// <summary>
        /// Raises every time when a lot is removed
        /// </summary>
        public event EventHandler<LotDeletedEventArgs> LotDeleted;

        #endregion //Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LotRepository"/> class.
        /// </summary>
        public LotRepository()
            : base()
        {

        }

        #endregion //Constructors

        #region Methods

        #region Public Methods

        /// <summary>
        /// Adds a new lot into the database
        /// </summary>
        /// <param name="lot">The lot to be added</param>
        /// <returns>Result of execution</returns>
        public bool AddLot(ref Lot lot)
        {
            // Stays false unless the insert is submitted, so any failure caught below makes the
            // method return false.
            bool success = false;

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Both stamps use the same moment on insert, which keeps a creation-before-edition
                // constraint satisfied; the Lots_CK_CreationDateTime_EditionDateTime branch in
                // HandleException reports when it is not.
                lot.CreationDateTime = DateTime.Now;
                lot.EditionDateTime = DateTime.Now;
                // The caller's object is not attached; a fresh entity receives its values and is
                // the one the context tracks and inserts.
                Lot newLot = new Lot();
                newLot.CloneFrom(ref lot);
                context.Lots.InsertOnSubmit(newLot);
                context.SubmitChanges();
                
                // Copies the submitted entity back into the caller's lot (passed by ref), so
                // values set during SubmitChanges reach the caller.
                lot.CloneFrom(ref newLot);
                
                success = true;

                // The event is raised only after a successful submit and carries the tracked
                // entity, not the caller's object.
                if (LotAdded != null)
                {
                    // raise the event with the new lot as argument
                    LotAdded(this, new LotAddedEventArgs(newLot));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return success;
        }

        /// <summary>
        /// Updates an existing lot
        /// </summary>
        /// <param name="lot">The lot to be updated</param>
        /// <returns>Result of execution</returns>
        public bool UpdateLot(Lot lot)
        {
            bool success = false;

            // A null lot throws rather than returning false, because the throw sits outside the
            // try blocks.
            if (lot == null)
            {
                throw new ArgumentNullException("lot");
            }

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Loads the tracked row with the same LotId; SingleOrDefault gives null when none
                // matches and throws on duplicates, which the outer catch handles.
                Lot existingLot = context.Lots.Where(f => f.LotId == lot.LotId).SingleOrDefault();
                // No matching row means nothing is saved, no event is raised and false is
                // returned.
                if (existingLot != null)
                {
                    // Failures while saving are caught here, separate from failures of the lookup,
                    // which reach the outer catch.
                    try
                    {
                        lot.EditionDateTime = DateTime.Now;
                        // The edition stamp is set on the caller's lot first, so it is copied into
                        // the tracked entity and saved with the other fields.
                        existingLot.CloneFrom(ref lot);

                        context.SubmitChanges();
                        
                        // Copies the saved state back so the caller and the event argument match
                        // what was submitted.
                        lot.CloneFrom(ref existingLot);
                        
                        success = true;

                        if (LotUpdated != null)
                        {
                            // raise the event with the updated lot as argument
                            LotUpdated(this, new LotUpdatedEventArgs(lot));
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

            return success;
        }

        /// <summary>
        /// Deletes an existing lot
        /// </summary>
        /// <param name="lot">The lot to be deleted</param>
        /// <returns>Result of execution</returns>
        public bool DeleteLot(Lot lot)
        {
            bool success = false;

            if (lot == null)
            {
                throw new ArgumentNullException("lot");
            }

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // The row must be loaded in this context before DeleteOnSubmit can mark it for
                // deletion.
                Lot existingLot = context.Lots.Where(f => f.LotId == lot.LotId).SingleOrDefault();
                if (existingLot != null)
                {
                    try
                    {
                        context.Lots.DeleteOnSubmit(existingLot);
                        context.SubmitChanges();
                        
                        success = true;

                        if (LotDeleted != null)
                        {
                            // raise the event with the deleted lot as argument
                            LotDeleted(this, new LotDeletedEventArgs(lot));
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

            return success;
        }

        /// <summary>
        /// Determines whether a lot with the given id exists
        /// </summary>
        /// <param name="lotId">ID of the lot</param>
        /// <returns>
        /// Existence check result
        /// </returns>
        public bool LotExists(long lotId)
        {
            bool exists = false;

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Duplicate ids make SingleOrDefault throw; after HandleException the method
                // returns false.
                Lot existingLot = context.Lots.Where(f => f.LotId == lotId).SingleOrDefault();
                if (existingLot != null)
                {
                    exists = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return exists;
        }

        /// <summary>
        /// Gets a lot with the given id
        /// </summary>
        /// <param name="lotId">ID of the lot</param>
        /// <returns>
        /// Matching lot with the specified id
        /// </returns>
        public Lot GetLot(long lotId)
        {
            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws when no row matches, which the catch below turns into a null
                // return.
                Lot existingLot = context.Lots.Where(u => u.LotId == lotId).Single();
                return existingLot;
            }
            catch (Exception ex)
            {
                // Recognises the no-match case by its exception message text, returning null
                // without reporting an error.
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
        /// Moves every lot matched by lotFilter to newVendor, saving each through UpdateLot, and
        /// returns true when no lots match.
        /// </summary>
        public bool TransferLotsWithinVendors(ref LotFilter lotFilter, ref Vendor newVendor, ref AdvBackgroundWorker backgroundWorker)
        {
            bool boolResult = true;
            
            if (backgroundWorker != null)
            {
                // Progress runs from 0 here to 100 at the end, with GetLots reporting its
                // intermediate steps on the same worker.
                backgroundWorker.ReportProgress(0);
            }
            
            AdvObservableCollection<Lot> allLots = new AdvObservableCollection<Lot>(GetLots(lotFilter, ref backgroundWorker));

            Lot lotToBeUpdated;
            foreach (Lot lotNew in allLots)
            {
                // Each lot is read again by id so UpdateLot receives a fresh copy to compare
                // against the stored row.
                lotToBeUpdated = GetLot(lotNew.LotId);
                lotToBeUpdated.VendorId = newVendor.VendorId;
                
                // After a failed update the loop stops before saving any further lot, so lots
                // already moved keep the new vendor.
                if (!boolResult)
                {
                    break;
                }
                else
                {
                    boolResult = UpdateLot(lotToBeUpdated);
                }
            }

            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(100);
            }

            return boolResult;
        }
        #region Get

        /// <summary>
        /// Gets a list of lots as per the filter specified
        /// </summary>
        /// <param name="lotFilter">The filter criteria (if any)</param>
        /// <param name="backgroundWorker">Instance of an Advanced BackgroundWorker, if the background task has to report progress.</param>
        /// <returns>
        /// A list of lots matching the filter specified
        /// </returns>
        public IList<Lot> GetLots(LotFilter lotFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (lotFilter == null)
            {
                throw new ArgumentNullException("lotFilter");
            }

            // Returned unchanged, and therefore empty, when there are no predicates, on
            // cancellation or when the query fails.
            List<Lot> result = new List<Lot>();

            StoreAssistantDataContext context = new StoreAssistantDataContext(ConnectionString);
            try
            {
                int predicatesCount = lotFilter.Predicates.Count;

                int fromProgress = 0, toProgress = 100;

                // Splits 0–100 evenly by integer division; for example, 3 predicates give steps of
                // 33, reported as 33, 66 and 99.
                int diffProgress = predicatesCount > 0 ? ((toProgress - fromProgress) / predicatesCount) : 0;

                int curProgress = diffProgress;

                if (lotFilter.Predicates.Count > 0)
                {
                    // The first predicate starts the query, and each further non-null predicate
                    // adds another Where, so a lot must satisfy all of them.
                    var tempQuery = context.Lots
                                        .Where(lotFilter.Predicates[0])
                                        .Select(v => v);

                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(curProgress);
                    }
                    curProgress += diffProgress;

                    for (int i = 1; i < lotFilter.Predicates.Count; i++)
                    {
                        // Cancellation is checked between predicates and returns before the query
                        // is executed.
                        if (backgroundWorker != null && backgroundWorker.CancellationPending)
                        {
                            return result;
                        }
                        if (lotFilter.Predicates[i] != null)
                        {
                            tempQuery = tempQuery
                                        .Where(lotFilter.Predicates[i])
                                        .Select(v => v);
                        }
                        if (backgroundWorker != null)
                        {
                            backgroundWorker.ReportProgress(curProgress);
                        }
                        curProgress += diffProgress;
                    }

                    // The composed query reaches the database only here, when ToList runs.
                    result = tempQuery.ToList();
                }
            }
            catch (Exception ex)
            {
                // The no-match message is ignored, leaving result empty without reporting an
                // error.
                if (ex.Message != "Sequence contains no elements")
                {
                    HandleException(ex);
                }
            }

            return result;
        }

        #endregion //Get

        #endregion //Public Methods

        #region Utilities

        /// <summary>
        /// Handles any exception occured during an operation.
        /// </summary>
        /// <param name="ex"></param>
        protected override void HandleException(Exception ex)
        {
            // Matches database check-constraint names inside the exception message, in this order,
            // and reports the first match with its localized message.
            if (ex.Message.Contains("Lots_CK_CreationDateTime_EditionDateTime"))
            {
                ex.ReportException(StringResource.Lot + GlobalUtilities.Space + StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
            }
            else if (ex.Message.Contains("CK_Lots_FlatIncentiveAmountNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidFlatIncentiveAmount);
            }
            else if (ex.Message.Contains("CK_Lots_GrossIncentiveRateNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidGrossIncentiveRate);
            }
            else if (ex.Message.Contains("CK_Lots_PurchasePriceNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidPurchasePrice);
            }
            else if (ex.Message.Contains("CK_Lots_QuantityOrderedNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidQuantity);
            }
            else if (ex.Message.Contains("CK_Lots_SellingPriceNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidSellingPrice);
            }
            else
            {
                // Messages that name none of these constraints fall through to the base class's
                // handling.
                base.HandleException(ex);
            }
        }

        #endregion //Utilities

        #endregion //Methods

        #region IDisposable Members

        /// <summary>
        /// A method to handle partial cleanup of Domain.DataAccess.LotRepository Class.
        /// Currently do nothing.
        /// </summary>
        public void OnDispose()
        {
            
        }

        #endregion
    }
}
