/*
 * Reads and writes bills through a data context that each public method creates for itself from
 * the inherited connection string. Caught exceptions go to HandleException, which is overridden
 * here for one date-check constraint, and failures show up as false, null, an empty list or an
 * invalid number. Add, update and delete raise their events only after SubmitChanges succeeds.
 * GetNextBillNumber builds a current financial-year filter for GetLastBill, and
 * TransferBillsWithinStaffs chains GetBills, GetBill and UpdateBill while reporting progress to
 * the background worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Gets ConnectionString and the base HandleException from RepositoryBase.
    /// </summary>
    public class BillRepository : RepositoryBase
    {
        #region Events
        /// <summary>
        /// Notifies if any bill is added
        /// </summary>
        public event EventHandler<BillAddedEventArgs> BillAdded;

        /// <summary>
        /// Notifies if any Bill is updated
        /// </summary>
        public event EventHandler<BillUpdatedEventArgs> BillUpdated;

        /// <summary>
        /// Notifies if any Bill is deleted
        /// </summary>
        public event EventHandler<BillDeletedEventArgs> BillDeleted;
        #endregion

        #region Constructor

        public BillRepository() { }

        #endregion Constructor

        #region Public Methods

        #region AddBill

        /// <summary>
        /// Inserts a copy of the bill instead of the caller's object, then copies the submitted
        /// entity back, so whatever the submit set on the entity reaches the caller through the ref
        /// parameter.
        /// </summary>
        public bool AddBill(ref Bill bill)
        {
            Boolean IsAdded = false;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Both stamps are set before cloning so the inserted row carries them; they come
                // from two separate DateTime.Now calls.
                bill.CreationDateTime = System.DateTime.Now;
                bill.EditionDateTime = System.DateTime.Now;
                var billEntity = new Bill();
                billEntity.CloneFrom(ref bill);
                dataContext.Bills.InsertOnSubmit(billEntity);
                dataContext.SubmitChanges();
                bill.CloneFrom(ref billEntity);
                IsAdded = true;
                if (BillAdded != null)
                {
                    BillAdded(this, new BillAddedEventArgs(billEntity));
                }
            }
            catch (Exception ex)
            {
                // The exception text is matched on the unique key's name to tell a duplicate bill
                // number apart from other failures. That case gets its own message box and report,
                // and every other failure goes to HandleException.
                if (ex.Message.Contains("UK_Bills_FYInfoId_BillNumber"))
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_BillNumberExists, StringResource.Close);
                    ex.ReportException(StringResource.Error_BillViewModel_CannotSave);
                }
                else
                    HandleException(ex);
            }
            // False whenever the insert failed, and in that case no BillAdded event was raised.
            return IsAdded;
        }

        /// <summary>
        /// Calculate Next Bill Number
        /// </summary>
        public long GetNextBillNumber(Firm firm)
        {
            // Stays InvalidNumber when the firm or its current financial year is null, or when the
            // lookup throws.
            long NextBillNumber = GlobalUtilities.InvalidNumber;
            try
            {
                if ((firm != null) && (firm.CurrentFYInfo != null))
                {
                    BillFilter billFilter = new BillFilter();
                    billFilter.FYInfo = firm.CurrentFYInfo;
                    billFilter.FromBillDate = firm.CurrentFYInfo.StartDate;
                    // The date range runs from the financial year's start date to the year end
                    // that GetEndDateOfYear computes from that start date.
                    billFilter.ToBillDate = GlobalUtilities.GetEndDateOfYear(firm.CurrentFYInfo.StartDate);
                    // GetLastBill returns the highest-numbered bill matching the filter's
                    // DefaultPredicate, or null for no match or a handled failure. For example, a
                    // last bill numbered 41 gives 42, and null gives 1.
                    Bill lastBill = GetLastBill(billFilter);
                    if (lastBill != null)
                        NextBillNumber = lastBill.BillNumber + 1;
                    else
                        NextBillNumber = 1;
                }
            }
            catch (Exception ex)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_FailedToUpdateBillNumber, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
            }
            return NextBillNumber;
        }
        #endregion AddBill

        #region UpdateBill
        /// <summary>
        /// Copies the caller's values onto the stored row with the same BillId, submits, then
        /// copies the stored row back. If no row has that id, it returns false and raises no event.
        /// </summary>
        public Boolean UpdateBill(Bill bill)
        {
            Boolean IsUpdated = false;
            if (bill == null)
                throw new ArgumentNullException("bill");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Loading the row through this same context lets SubmitChanges pick up the values
                // CloneFrom writes onto it.
                var billEntity = dataContext.Bills.Where(f => f.BillId == bill.BillId).SingleOrDefault();
                if (billEntity != null)
                {
                    try
                    {
                        // If the database rejects the new edition time under the
                        // Bills_CK_CreationDateTime_EditionDateTime check, HandleException reports
                        // that the bill cannot be edited and points to the system date and time.
                        bill.EditionDateTime = System.DateTime.Now;
                        billEntity.CloneFrom(ref bill);
                        dataContext.SubmitChanges();
                        bill.CloneFrom(ref billEntity);
                        IsUpdated = true;
                        if (BillUpdated != null)
                        {
                            // Unlike BillAdded, the event carries the caller's bill after the
                            // copy-back, not the tracked entity.
                            BillUpdated(this, new BillUpdatedEventArgs(bill));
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
            return IsUpdated;
        }
        #endregion UpdateBill

        #region DeleteBill
        /// <summary>
        /// Only the BillId of the given bill is used to find the row. The event carries the
        /// caller's object, not the deleted entity.
        /// </summary>
        public Boolean DeleteBill(Bill bill)
        {
            Boolean IsDeleted = false;
            if (bill == null)
                throw new ArgumentNullException("bill");

            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                var billEntity = dataContext.Bills.Where(f => f.BillId == bill.BillId).SingleOrDefault();
                if (billEntity != null)
                {
                    try
                    {
                        dataContext.Bills.DeleteOnSubmit(billEntity);
                        dataContext.SubmitChanges();
                        IsDeleted = true;
                        if (BillDeleted != null)
                            BillDeleted(this, new BillDeletedEventArgs(bill));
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
            return IsDeleted;
        }
        #endregion DeleteBill

        #region BillExists
        public Boolean BillExists(Int64 billId)
        {
            Boolean Exists = false;
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // SingleOrDefault throws when more than one row has the id; HandleException
                // handles that and the result stays false.
                var bill = dataContext.Bills.Where(f => f.BillId == billId).SingleOrDefault();
                if (bill != null)
                {
                    Exists = true;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return Exists;
        }
        #endregion BillExists

        #region GetBill(s)

        public Bill GetBill(Int64 billId)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws for a missing id, and the message check below turns that case into
                // null.
                var bill = (dataContext.Bills.Where(u => u.BillId == billId)).Single();
                return bill;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;
                else
                    HandleException(ex);
            }
            return null;
        }

        /// <summary>
        /// Assigns newStaff to every bill matched by the filter, re-reading and saving each bill
        /// one at a time. Progress goes 0, then the steps reported by GetBills, then 100.
        /// </summary>
        public Boolean TransferBillsWithinStaffs(ref BillFilter billFilter, ref Staff newStaff, ref AdvBackgroundWorker backgroundWorker)
        {
            Boolean IsSuccessful = true;
            if (backgroundWorker != null)
                backgroundWorker.ReportProgress(0);

            var bills = new AdvObservableCollection<Bill>(GetBills(billFilter, ref backgroundWorker));
            Bill bill;
            foreach (var billItem in bills)
            {
                bill = GetBill(billItem.BillId);
                bill.StaffId = newStaff.StaffId;
                // The check sits before the update, so the loop ends at the next bill after the
                // first failed update. Bills updated before the failure keep the new staff.
                if (!IsSuccessful)
                    break;

                IsSuccessful = UpdateBill(bill);

            }
            if (backgroundWorker != null)
                backgroundWorker.ReportProgress(100);

            return IsSuccessful;
        }

        /// <summary>
        /// Narrows bills by each non-null predicate in turn, then optionally by item details,
        /// reporting progress as it goes. An empty predicate list returns an empty list and reports
        /// nothing.
        /// </summary>
        public IList<Bill> GetBills(BillFilter billFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (billFilter == null)
                throw new ArgumentNullException("billFilter");

            List<Bill> bills = new List<Bill>();
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            Int32 count, countIncrement, countDone;
            IQueryable<Bill> foundBills = null;
            try
            {
                if (billFilter.Predicates.Count > 0)
                {
                    // One step per predicate plus three more. For example, with two predicates
                    // count is 5 and the increment is 20, so progress is reported as 20, then 40,
                    // and finally 60 after the list is loaded.
                    count = billFilter.Predicates.Count + 1 + 1 + 1;
                    countIncrement = 100 / count;
                    countDone = countIncrement;
                    // The first predicate is applied without a null check, unlike the later ones.
                    // The query is only composed here and does not run until it is enumerated.
                    var billsSatisfyingPredicate = dataContext.Bills.Where(billFilter.Predicates[0]);
                    foundBills = billsSatisfyingPredicate.Select(v => v);
                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(countDone);
                    countDone += countIncrement;
                    for (int i = 1; i < billFilter.Predicates.Count; i++)
                    {
                        if (billFilter.Predicates[i] != null)
                        {
                            billsSatisfyingPredicate = foundBills.Where(billFilter.Predicates[i]);
                            foundBills = billsSatisfyingPredicate.Select(v => v);
                        }
                        if (backgroundWorker != null)
                            backgroundWorker.ReportProgress(countDone);
                        countDone += countIncrement;
                    }
                    // A cancellation at this point returns the empty list before any query has
                    // run.
                    if (backgroundWorker != null)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            return bills;
                        }
                    }

                    // With item code, bills are kept by a subquery against the item details that
                    // match BillItemDetailPredicate. A null predicate leaves the bills as they
                    // are.
                    if (billFilter.ItemSearchMode == BillFilter.SearchMode.WithItemCode)
                    {
                        if (billFilter.BillItemDetailPredicate != null)
                        {
                            var billItemDetails = dataContext.BillItemDetails.Where(billFilter.BillItemDetailPredicate);
                            // A bill is kept once if any of its item details matches, however
                            // many of its details match.
                            foundBills = from bill in foundBills
                                         where billItemDetails.Any(billItemDetail =>
                                         bill.BillId == billItemDetail.BillId)
                                         select bill;
                        }
                    }
                    else if (billFilter.ItemSearchMode == BillFilter.SearchMode.WithoutItemCode)
                    {
                        // Without item code, the composed query runs here and each bill's item
                        // details are walked in memory. Bills with no details are kept, and others
                        // are kept once any detail's lot is in billFilter.Lots.
                        List<Bill> tempBills = new List<Bill>();
                        foreach (var foundBill in foundBills)
                        {
                            if (foundBill.BillItemDetails.Count > 0)
                            {
                                foreach (var foundBillItemDetail in foundBill.BillItemDetails)
                                {
                                    if (backgroundWorker != null)
                                    {
                                        // A cancellation here discards the bills already collected
                                        // and returns an empty list.
                                        if (backgroundWorker.CancellationPending)
                                        {
                                            return bills;
                                        }
                                    }
                                    if (billFilter.Lots.Contains(foundBillItemDetail.ItemVarietyDistributionDetail.Lot))
                                    {
                                        tempBills.Add(foundBill);
                                        break;
                                    }
                                }
                            }
                            else
                                tempBills.Add(foundBill);
                        }
                        // Wrapping the list as a queryable lets the ToList below treat every mode
                        // the same way.
                        foundBills = tempBills.AsQueryable();
                    }

                    // For every mode except WithoutItemCode, this is where the composed query
                    // actually runs.
                    bills = foundBills.ToList();
                    if (backgroundWorker != null)
                        backgroundWorker.ReportProgress(countDone);
                }
            }
            catch (Exception ex)
            {
                // Because bills is only assigned by the ToList, any failure returns an empty list;
                // the no-elements message is not passed to HandleException.
                if (ex.Message != "Sequence contains no elements")
                    HandleException(ex);
            }
            return bills;
        }

        public Bill GetLastBill(BillFilter billFilter)
        {
            StoreAssistantDataContext dataContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // First throws when nothing matches, and the catch below turns that case into
                // null.
                var bill = dataContext.Bills.Where(billFilter.DefaultPredicate).OrderByDescending(u => u.BillNumber).First();
                return bill;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;
                else
                    HandleException(ex);
            }
            return null;
        }
        #endregion GetBill(s)

        #endregion

        #region Protected Methods
        /// <summary>
        /// A failure whose message names the Bills creation/edition date check is reported as a
        /// bill that cannot be edited, with a hint to check the system date and time. Every other
        /// failure is passed to the base handler.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.Contains("Bills_CK_CreationDateTime_EditionDateTime"))
                ex.ReportException(StringResource.Bill + GlobalUtilities.Space + StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
            else
                base.HandleException(ex);
        }

        #endregion Protected Methods

        #region IDisposable Members

        /// <summary>
        /// Each method creates its own data context, so no context is held between calls.
        /// </summary>
        public void OnDispose()
        {
            //Intentionally Empty
        }

        #endregion
    }
}
