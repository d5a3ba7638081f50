/*
 * Repository for Item rows that opens a fresh data context per call and wraps insert, update,
 * delete, existence checks, single lookup and filtered search in try blocks. Database failures are
 * routed to the overridden HandleException, which maps known constraint names in the message text
 * to user-facing errors, and the method then returns false or null. After a successful submit, the
 * add, update and delete methods raise their matching event. GetItems builds a deferred query from
 * the filter's item predicates, optionally narrows it by a join on lots, and reports progress and
 * honours cancellation through the given worker.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

#endregion

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Each public method creates its own StoreAssistantDataContext from the inherited
    /// ConnectionString, so no entity tracking is shared between calls.
    /// </summary>
    public class ItemRepository : RepositoryBase
    {
        #region Constructor

        public ItemRepository()
        {
        }

        #endregion
        #region Events

        /// <summary>
        /// Raised only after SubmitChanges succeeds in AddItem; the args carry the inserted entity,
        /// not the caller's object.
        /// </summary>
        public event EventHandler<ItemAddedEventArgs> ItemAdded;

        /// <summary>
        /// Raised after a successful update; the args carry the caller's item once it has been
        /// refreshed from the tracked entity.
        /// </summary>
        public event EventHandler<ItemUpdatedEventArgs> ItemUpdated;

        /// <summary>
        /// Raised after a successful delete; the args carry the object the caller passed in.
        /// </summary>
        public event EventHandler<ItemDeletedEventArgs> ItemDeleted;

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts a copy of the item and returns true on success; any failure, including a null
        /// item, lands in HandleException and yields false.
        /// </summary>
        public bool AddItem(ref Item item)
        {
            bool isItemAdded = false;
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Both timestamps get the current local time on insert; the database checks how
                // the two dates relate, and that check is mapped in HandleException.
                item.CreationDateTime = DateTime.Now;
                item.EditionDateTime = DateTime.Now;
                var newItem = new Item();
                newItem.CloneFrom(ref item);
                context.Items.InsertOnSubmit(newItem);
                context.SubmitChanges();
                item.CloneFrom(ref newItem);
                // The flag is set before the event, so an exception thrown by an ItemAdded handler
                // is passed to HandleException but the method still returns true.
                isItemAdded = true;

                if (ItemAdded != null)
                {
                    ItemAdded(this, new ItemAddedEventArgs(newItem));
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return isItemAdded;
        }

        /// <summary>
        /// Unlike AddItem, a null item throws ArgumentNullException before any database work; a
        /// missing ItemId returns false without an error.
        /// </summary>
        public bool UpdateItem(Item item)
        {
            bool isItemUpdated = false;
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // SingleOrDefault throws if more than one row matches, which the outer catch hands
                // to HandleException.
                var itemToBeUpdated =
                    context.Items.Where(f => (f.ItemId == item.ItemId)).SingleOrDefault();
                if (itemToBeUpdated != null)
                {
                    try
                    {
                        item.EditionDateTime = DateTime.Now;
                        // The tracked entity takes the caller's values, including the new
                        // EditionDateTime, and only those changes are written by SubmitChanges.
                        itemToBeUpdated.CloneFrom(ref item);
                        context.SubmitChanges();
                        item.CloneFrom(ref itemToBeUpdated);
                        isItemUpdated = true;
                        if (ItemUpdated != null)
                        {
                            ItemUpdated(this, new ItemUpdatedEventArgs(item));
                        }
                    }
                    catch (Exception exception)
                    {
                        HandleException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return isItemUpdated;
        }

        /// <summary>
        /// Deletes the row whose ItemId matches; returns false when no row matches or the submit
        /// fails.
        /// </summary>
        public bool DeleteItem(Item item)
        {
            bool isItemDeleted = false;
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                var itemToBeDeleted =
                           context.Items.Where(f => (f.ItemId == item.ItemId)).SingleOrDefault();
                if (itemToBeDeleted != null)
                {
                    try
                    {
                        context.Items.DeleteOnSubmit(itemToBeDeleted);
                        context.SubmitChanges();
                        isItemDeleted = true;

                        if (ItemDeleted != null)
                        {
                            ItemDeleted(this, new ItemDeletedEventArgs(item));
                        }
                    }
                    catch (Exception exception)
                    {                        
                        HandleException(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return isItemDeleted;
        }

        /// <summary>
        /// Returns true only if exactly one row has the id; zero rows gives false, and more than
        /// one throws inside the try, so it also ends as false.
        /// </summary>
        public bool ItemExists(long itemId)
        {
            bool itemExists = false;
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                var item =
                           context.Items.Where(f => (f.ItemId == itemId)).SingleOrDefault();
                if (item != null)
                {
                    itemExists = true;
                }
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return itemExists;
        }

        /// <summary>
        /// Single throws when no row matches; that case is recognised by its exception message and
        /// turned into null without reporting.
        /// </summary>
        public Item GetItem(long itemId)
        {
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                var item = (
                                     from u in context.Items
                                     where u.ItemId == itemId
                                     select u).Single();
                return item;
            }
            catch (Exception exception)
            {
                if (exception.Message == "Sequence contains no elements")
                {
                    return null;
                }
                // Other failures, such as several rows with one id, are reported and then fall
                // through to return null.
                HandleException(exception);
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list when the filter has no item predicates, even if it has lot
        /// predicates, because all querying sits inside that branch.
        /// </summary>
        public IList<Item> GetItems(ItemFilter itemFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (itemFilter == null)
            {
                throw new ArgumentNullException("itemFilter");
            }

            var items = new List<Item>();
            var context = new StoreAssistantDataContext(ConnectionString);

            try
            {
                int nParameters = itemFilter.Predicates.Count + itemFilter.LotPredicates.Count;
                // Progress is split evenly by integer division over all predicates; with 3 item
                // and 1 lot predicate each step is 25, giving reports of 25, 50, 75 and 100, while
                // 3 predicates give 33, 66 and 99.
                int progressPerQuery = nParameters > 0 ? 100 / nParameters : 0;
                // Starts at one step so that the first report, after the first predicate, already
                // counts that predicate.
                int progress = progressPerQuery;
                if (itemFilter.Predicates.Count > 0)
                {
                    var queryable = from v in context.Items.Where(itemFilter.Predicates[0])
                            select v;
                    if (backgroundWorker != null)
                    {
                        backgroundWorker.ReportProgress(progress);
                    }
                    progress = progress + progressPerQuery;

                    for (int index = 1; index < itemFilter.Predicates.Count; index++)
                    {
                        // Cancellation is checked before each later predicate and returns the
                        // still-empty list, since nothing has been queried yet.
                        if (backgroundWorker != null && backgroundWorker.CancellationPending)
                        {
                            return items;
                        }
                        var predicate = itemFilter.Predicates[index];
                        // Null predicates are skipped but still advance progress, keeping the step
                        // count tied to the predicate counts.
                        if (predicate != null)
                        {
                            queryable = from v in queryable.Where(predicate)
                                    select v;
                        }                        
                        if (backgroundWorker != null)
                        {
                            backgroundWorker.ReportProgress(progress);
                        }
                        progress = progress + progressPerQuery;
                    }

                    if (itemFilter.LotPredicates.Count > 0)
                    {
                        // Lot predicates are chained onto one lot query; if all are null, this
                        // stays null and no join is made.
                        IQueryable<Lot> queryableLot = null;
                        foreach (var predicate in itemFilter.LotPredicates)
                        {
                            if (backgroundWorker != null && backgroundWorker.CancellationPending)
                            {
                                return items;
                            }
                            if (predicate != null)
                            {
                                if (queryableLot == null)
                                {
                                    queryableLot = from v in context.Lots.Where(predicate)
                                               select v;
                                }
                                else
                                {
                                    queryableLot = from v in queryableLot.Where(predicate)
                                               select v;
                                }
                            }                            
                            if (backgroundWorker != null)
                            {
                                backgroundWorker.ReportProgress(progress);
                            }
                            progress = progress + progressPerQuery;
                        }

                        if (queryableLot != null)
                        {
                            // An item with several matching lots would appear once per lot after
                            // the join, so Distinct keeps each item once.
                            queryable = (from i in queryable
                                 join l in queryableLot on i.ItemId equals l.ItemId
                                 select i).Distinct();
                        }
                    }

                    // The query is deferred until here, so any database error from the predicates
                    // surfaces at this call.
                    items = queryable.ToList();
                }
            }
            catch (Exception exception)
            {
                // An empty-sequence message is not reported; the method then returns the list as
                // it stands.
                if (exception.Message != "Sequence contains no elements")
                {
                    HandleException(exception);
                }
            }
            return items;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Checks are tested in order and the first matching message fragment wins; unique-key
        /// cases show a message box, check-constraint cases go through ReportException, and
        /// anything else goes to the base handler.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Items_ItemName_CategoryId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_ItemName_AlreadyExists, StringResource.Close);
            }
            else if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Items_ShortCode_CategoryId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_ShortCode_AlreadyExists, StringResource.Close);
            }
            else if (ex.Message.Contains("Items_CK_CreationDateTime_EditionDateTime"))
            {
                ex.ReportException(StringResource.Item + GlobalUtilities.Space + StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime);
            }
            else if (ex.Message.Contains("CK_Items_FlatIncentiveAmountNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidFlatIncentiveAmount);
            }
            else if (ex.Message.Contains("CK_Items_GrossIncentiveRateNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidGrossIncentiveRate);
            }
            else if (ex.Message.Contains("CK_Items_MinQtyForLowStockAlertNonNegative"))
            {
                ex.ReportException(StringResource.Error_Item_InvalidMinQtyForLowStockAlert);
            }
            else if (ex.Message.Contains("CK_Items_PurchasePriceNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidPurchasePrice);
            }
            else if (ex.Message.Contains("CK_Items_QuantityNonNegative"))
            {
                ex.ReportException(StringResource.Error_Item_InvalidQuantity);
            }
            else if (ex.Message.Contains("CK_Items_SellingPriceNonNegative"))
            {
                ex.ReportException(StringResource.Error_Lot_InvalidSellingPrice);
            }
            else
            {
                base.HandleException(ex);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Has no body; it releases nothing, as each method's context is created locally.
        /// </summary>
        public void OnDispose()
        {
        }

        #endregion
    }
}
