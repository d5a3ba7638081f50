/*
 * Stores item variety distribution detail rows through a StoreAssistantDataContext built from the
 * base class's ConnectionString. Each public call opens a new context, and added, updated and
 * deleted events are raised only after a successful submit. Before insert or update, the row's
 * variety value id list is rewritten by GetModifiedVarietyValueCombination so that the value ids
 * follow the order of their feature ids after BubbleSort. Failures inside the try blocks go to
 * HandleException and come back as false, null or 0, while null arguments throw before any
 * database work. The two re-categorising methods insert replacement rows at once but only collect
 * the ids of the old rows, leaving their removal to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using System.Collections.ObjectModel;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Has no fields of its own beyond the three events, so every method works only on its
    /// arguments and on a fresh data context; nothing is shared between calls except
    /// ConnectionString from the base class.
    /// </summary>
    public class ItemVarietyDistributionDetailRepository : RepositoryBase
    {
        #region Constructor

        public ItemVarietyDistributionDetailRepository()
            : base()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by AddItemVarietyDistributionDetail after SubmitChanges succeeds, with the
        /// inserted entity rather than the caller's object.
        /// </summary>
        public event EventHandler<ItemVarietyDistributionDetailAddedEventArgs> ItemVarietyDistributionDetailAdded;

        /// <summary>
        /// Raised by UpdateItemVarietyDistributionDetail after SubmitChanges succeeds, with the
        /// caller's object once it has been refreshed from the stored entity.
        /// </summary>
        public event EventHandler<ItemVarietyDistributionDetailUpdatedEventArgs> ItemVarietyDistributionDetailUpdated;

        /// <summary>
        /// Raised by DeleteItemVarietyDistributionDetail after the row is gone, with the object the
        /// caller passed in.
        /// </summary>
        public event EventHandler<ItemVarietyDistributionDetailDeletedEventArgs> ItemVarietyDistributionDetailDeleted;

        #endregion

        #region Interface Implementation

        #region Add

        /// <summary>
        /// Adds the given itemVarietyDistributionDetail to the database and returns true upon success.
        /// </summary>
        /// <param name="itemVarietyDistributionDetail">The itemVarietyDistributionDetail to add.</param>
        /// <returns>True upon successful execution.</returns>
        public bool AddItemVarietyDistributionDetail(ref ItemVarietyDistributionDetail itemVarietyDistributionDetail)
        {

            // Stays false unless every step up to and including SubmitChanges completes, so any
            // exception below leaves the method returning false.
            bool success = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // A separate entity is inserted instead of the caller's object, and it is filled
                // from the caller's object through CloneFrom.
                ItemVarietyDistributionDetail itemVarietyDistributionDetailToAdd = new ItemVarietyDistributionDetail();
                itemVarietyDistributionDetailToAdd.CloneFrom(ref itemVarietyDistributionDetail);

                // The rewrite runs only when there are value ids, so an empty combination is
                // inserted unchanged.
                if (itemVarietyDistributionDetailToAdd.VarietyValueCombination.Count > 0)
                {
                    List<long> modifiedVarietyValueCombination = GetModifiedVarietyValueCombination(itemVarietyDistributionDetailToAdd.VarietyValueCombination);
                    itemVarietyDistributionDetailToAdd.VarietyValueCombination = modifiedVarietyValueCombination;
                    // The rewritten list is given to the caller's object as well, so the caller
                    // sees the same combination that is stored even if the submit below fails.
                    itemVarietyDistributionDetail.VarietyValueCombination = modifiedVarietyValueCombination;

                }

                db.ItemVarietyDistributionDetails.InsertOnSubmit(itemVarietyDistributionDetailToAdd);
                db.SubmitChanges();

                // The caller's object is refreshed from the inserted entity after the submit.
                // UpdateItemVarietyDistributions and
                // CreateItemVarietyDistributionsToReferNewCategory read
                // ItemVarietyDistributionDetailId from the ref argument right after this call, so
                // this copy-back is what they read.
                itemVarietyDistributionDetail.CloneFrom(ref itemVarietyDistributionDetailToAdd);

                success = true;

                if (ItemVarietyDistributionDetailAdded != null)
                {
                    ItemVarietyDistributionDetailAdded(this, new ItemVarietyDistributionDetailAddedEventArgs(itemVarietyDistributionDetailToAdd));
                }
            }
            catch (Exception ex)
            {
                base.HandleException(ex);
            }

            return success;
        }

        /// <summary>
        /// Builds a new list of value ids in the order of their feature ids. For input [7, 3],
        /// where value 7 belongs to feature 20 and value 3 to feature 10, the result is [3, 7] if
        /// BubbleSort leaves [20, 10] as [10, 20].
        /// </summary>
        private List<long> GetModifiedVarietyValueCombination(List<long> varietyValueIds)
        {
            List<long> result = new List<long>();
            if (varietyValueIds.Count > 0)
            {
                // Pairs each value id with its feature id so the second loop can look values up by
                // feature.
                List<FeatureValue> featureValueMapper = new List<FeatureValue>();
                List<long> featureIdList = new List<long>();

                foreach (long varietyValueId in varietyValueIds)
                {
                    // Each lookup is wrapped on its own, so a value id with no row (Single throws)
                    // is silently dropped and the remaining ids are still processed.
                    try
                    {
                        StoreAssistantDataContext dbContext = new StoreAssistantDataContext(ConnectionString);
                        VarietyValue varietyValue = (from u in dbContext.VarietyValues where (u.VarietyValueId == varietyValueId) select u).Single();
                        FeatureValue myFeature;
                        // Both fields are assigned before myFeature is used, which C# requires for
                        // a local struct before it can be passed to Add.
                        myFeature.featureId = varietyValue.VarietyFeature.VarietyFeatureId;
                        myFeature.valueId = varietyValue.VarietyValueId;
                        featureValueMapper.Add(myFeature);
                        featureIdList.Add(varietyValue.VarietyFeature.VarietyFeatureId);
                    }
                    catch (Exception)
                    {
                    }
                }

                // featureIdList may hold the same feature id more than once when two input values
                // share a feature.
                featureIdList.BubbleSort();

                // Walks the feature ids in the order BubbleSort leaves them, so the position of
                // each value id in the result follows its feature id.
                foreach (long varietyFeatureId in featureIdList)
                {
                    try
                    {
                        List<FeatureValue> all = featureValueMapper;
                        // Single throws when two mapped values share this feature id, and the
                        // catch then skips it. For input [5, 6], both under feature 10, the
                        // feature id 10 is visited twice, fails both times, and the result is
                        // empty.
                        FeatureValue featureValue = all.Where(u => u.featureId == varietyFeatureId).Single();
                        result.Add(featureValue.valueId);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // An empty input gives an empty list, and input ids that fail a lookup are missing
            // from the output, so the result can be shorter than the input.
            return result;
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the given itemVarietyDistributionDetail and returns true upon success.
        /// </summary>
        /// <param name="itemVarietyDistributionDetail">The itemVarietyDistributionDetail to update.</param>
        /// <returns>True upon successful execution.</returns>
        public bool UpdateItemVarietyDistributionDetail(ItemVarietyDistributionDetail itemVarietyDistributionDetail)
        {
            bool success = false;

            // The null check sits outside the try, so the ArgumentNullException reaches the caller
            // and is not passed to HandleException.
            if (itemVarietyDistributionDetail == null)
            {
                throw new ArgumentNullException("itemVarietyDistributionDetail");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // The row is matched by id only. SingleOrDefault gives null when no row matches,
                // which makes the method return false without calling HandleException.
                ItemVarietyDistributionDetail itemVarietyDistributionDetailToUpdate = (from f in db.ItemVarietyDistributionDetails where (f.ItemVarietyDistributionDetailId == itemVarietyDistributionDetail.ItemVarietyDistributionDetailId) select f).SingleOrDefault();

                if (itemVarietyDistributionDetailToUpdate != null)
                {
                    try
                    {
                        // Values are copied onto the tracked entity, so the SubmitChanges below
                        // writes them as an update rather than an insert.
                        itemVarietyDistributionDetailToUpdate.CloneFrom(ref itemVarietyDistributionDetail);

                        if (itemVarietyDistributionDetailToUpdate.VarietyValueCombination.Count > 0)
                        {
                            List<long> modifiedVarietyValueCombination = GetModifiedVarietyValueCombination(itemVarietyDistributionDetailToUpdate.VarietyValueCombination);
                            itemVarietyDistributionDetailToUpdate.VarietyValueCombination = modifiedVarietyValueCombination;
                            // As in the add path, the caller's object receives the rewritten
                            // combination before the submit.
                            itemVarietyDistributionDetail.VarietyValueCombination = modifiedVarietyValueCombination;

                        }

                        db.SubmitChanges();

                        // Refreshes the caller's object from the stored entity, so the event and
                        // the caller both see what was written.
                        itemVarietyDistributionDetail.CloneFrom(ref itemVarietyDistributionDetailToUpdate);

                        success = true;

                        if (ItemVarietyDistributionDetailUpdated != null)
                        {
                            ItemVarietyDistributionDetailUpdated(this, new ItemVarietyDistributionDetailUpdatedEventArgs(itemVarietyDistributionDetail));
                        }
                    }
                    catch (Exception ex)
                    {
                        base.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                base.HandleException(ex);
            }

            return success;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes the given itemVarietyDistributionDetail and returns true upon success.
        /// </summary>
        /// <param name="itemVarietyDistributionDetail">The itemVarietyDistributionDetail to delete.</param>
        /// <returns>True upon successful execution.</returns>
        public bool DeleteItemVarietyDistributionDetail(ItemVarietyDistributionDetail itemVarietyDistributionDetail)
        {
            bool success = false;

            // Thrown before the try, like the update path, so a null argument is not turned into a
            // false result.
            if (itemVarietyDistributionDetail == null)
            {
                throw new ArgumentNullException("itemVarietyDistributionDetail");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Only the id of the argument is used; its other values are not checked against
                // the stored row.
                ItemVarietyDistributionDetail itemVarietyDistributionDetailToDelete = (from f in db.ItemVarietyDistributionDetails where (f.ItemVarietyDistributionDetailId == itemVarietyDistributionDetail.ItemVarietyDistributionDetailId) select f).SingleOrDefault();

                // A missing row leaves success false and raises no event.
                if (itemVarietyDistributionDetailToDelete != null)
                {
                    try
                    {
                        db.ItemVarietyDistributionDetails.DeleteOnSubmit(itemVarietyDistributionDetailToDelete);
                        db.SubmitChanges();

                        success = true;

                        if (ItemVarietyDistributionDetailDeleted != null)
                        {
                            ItemVarietyDistributionDetailDeleted(this, new ItemVarietyDistributionDetailDeletedEventArgs(itemVarietyDistributionDetail));
                        }
                    }
                    catch (Exception ex)
                    {
                        base.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                base.HandleException(ex);
            }

            return success;
        }

        /// <summary>
        /// Deletes the itemVarietyDistributionDetails of the given lot and returns true upon success.
        /// </summary>
        /// <param name="lot">The lot whose itemVarietyDistributionDetails are deleted.</param>
        /// <param name="backgroundWorker">The worker to report progress to; may be null.</param>
        /// <returns>True upon successful execution.</returns>
        public bool DeleteItemVarietyDistributionDetails(ref Lot lot, ref AdvBackgroundWorker backgroundWorker)
        {
            // Starts true so that a lot with no details returns true without deleting anything.
            bool success = true;
            int i = 0;
            // backgroundWorker may be null, and each report is guarded. The 0, 50 and 100 values
            // are fixed steps, not a measure of rows processed.
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(i);
            }
            // The details are copied into a separate list first, and its Count fixes how many
            // times the loop below runs.
            List<ItemVarietyDistributionDetail> itemVarietyDistributionDetailList = new List<ItemVarietyDistributionDetail>();
            foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
            {
                itemVarietyDistributionDetailList.Add(itemVarietyDistributionDetail);
            }

            i = 50;
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(i);
            }
            // Deletes one row at a time through DeleteItemVarietyDistributionDetail, each with its
            // own data context, and stops at the first false. Rows already deleted before a
            // failure stay deleted.
            for (int j = 0; j < itemVarietyDistributionDetailList.Count; j++)
            {
                if (success == false)
                {
                    break;
                }
                else
                {
                    success = this.DeleteItemVarietyDistributionDetail(lot.ItemVarietyDistributionDetails[j]);
                }
            }

            i = 100;
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(i);
            }
            return success;
        }

        #endregion

        #region Others

        /// <summary>
        /// Returns true if a itemVarietyDistributionDetail with the given itemVarietyDistributionDetailId exists; otherwise returns false.
        /// </summary>
        /// <param name="itemVarietyDistributionDetailId">The itemVarietyDistributionDetailId to check for existence of a itemVarietyDistributionDetail.</param>
        /// <returns>True if the itemVarietyDistributionDetail exists; otherwise returns false.</returns>
        public bool ItemVarietyDistributionDetailExists(long itemVarietyDistributionDetailId)
        {
            // Only a single matching row gives true. More than one match makes SingleOrDefault
            // throw, which goes to HandleException and leaves the result false.
            bool result = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                ItemVarietyDistributionDetail itemVarietyDistributionDetailToCheck = (from f in db.ItemVarietyDistributionDetails where (f.ItemVarietyDistributionDetailId == itemVarietyDistributionDetailId) select f).SingleOrDefault();

                if (itemVarietyDistributionDetailToCheck != null)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                base.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns itemVarietyDistributionDetail details with the the given itemVarietyDistributionDetailId.
        /// </summary>
        /// <param name="itemVarietyDistributionDetailId">The itemVarietyDistributionDetailId to fetch details for.</param>
        /// <returns>ItemVarietyDistributionDetail with the correct details upon successful execution; otherwise returns null.</returns>
        public ItemVarietyDistributionDetail GetItemVarietyDistributionDetail(long itemVarietyDistributionDetailId)
        {
            StoreAssistantDataContext dbContext = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws when no row or more than one row matches, and the catch below
                // tells these apart.
                ItemVarietyDistributionDetail itemVarietyDistributionDetailToFetch = (from u in dbContext.ItemVarietyDistributionDetails where (u.ItemVarietyDistributionDetailId == itemVarietyDistributionDetailId) select u).Single();
                return itemVarietyDistributionDetailToFetch;
            }
            catch (Exception ex)
            {
                // The no-row case is recognised by its exception message and returns null without
                // calling HandleException. Any other failure, such as duplicate ids, is passed to
                // HandleException and then also returns null.
                if (ex.Message == "Sequence contains no elements")
                    return null;

                base.HandleException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns list of itemVarietyDistributionDetails satisfying the given filter criteria; otherwise null if an error occurs.
        /// </summary>
        /// <param name="itemVarietyDistributionDetailFilter">The criteria to filter itemVarietyDistributionDetails.</param>
        /// <returns>The list of itemVarietyDistributionDetails satisfying the filter criteria; otherwise null if an error occurs.</returns>
        public IList<ItemVarietyDistributionDetail> GetItemVarietyDistributionDetails(ItemVarietyDistributionDetailFilter itemVarietyDistributionDetailFilter)
        {
            // A null filter throws to the caller instead of being treated as "no criteria".
            if (itemVarietyDistributionDetailFilter == null)
            {
                throw new ArgumentNullException("itemVarietyDistributionDetailFilter");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // The filter's Predicate is applied inside the query. An empty match gives an
                // empty list, not null; null is returned only after an exception.
                List<ItemVarietyDistributionDetail> itemVarietyDistributionDetailList = (from b in db.ItemVarietyDistributionDetails.Where(itemVarietyDistributionDetailFilter.Predicate) select b).ToList();
                return itemVarietyDistributionDetailList;
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                    return null;

                base.HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Re-points every lot of the item to newCategory. For each lot it inserts a plain default
        /// row and, when the category has varieties, one variety row. The ids of the old rows are
        /// collected into the two ref lists and are not deleted here.
        /// </summary>
        public void UpdateItemVarietyDistributions(Item item, Category newCategory, ref List<long> itemVarietyDistributionDetailIdsToChange, ref long newItemVarietyDistributionDetailId, ref List<long> itemVarietyDistributionDetailIdsToDelete)
        {
            // Stays string.Empty when newCategory is null, and that value is not null, so the
            // variety branch below still runs for each lot with empty variety text.
            string modifiedVarietyDistribution = string.Empty;
            if (newCategory != null)
            {
                if (newCategory.VarietyFeatures.Count > 0)
                {
                    VarietyDistribution varietyDistribution = new VarietyDistribution();
                    ObservableCollection<VarietyValue> varietyValueList = new ObservableCollection<VarietyValue>();
                    // Takes at most one value per feature, the first one flagged IsDefault. A
                    // feature with no default value adds nothing to the combination.
                    foreach (VarietyFeature varietyFeature in newCategory.VarietyFeatures)
                    {
                        foreach (VarietyValue varietyValue in varietyFeature.VarietyValues)
                        {
                            if (varietyValue.IsDefault == true)
                            {
                                varietyValueList.Add(varietyValue);
                                break;
                            }
                        }
                    }
                    varietyDistribution.VarietyValueList = varietyValueList;
                    ItemVarietyDistributionDetail itemVarietyDistributionDetail = varietyDistribution.ToItemVarietyDistributionDetail();
                    // The default combination is turned into its stored text form once, and every
                    // lot's variety row reuses it.
                    modifiedVarietyDistribution = itemVarietyDistributionDetail.VarietyValueCombination.ToStroableText();
                }
                else
                {
                    // A category with no variety features sets null here, so each lot gets only
                    // the plain default row.
                    modifiedVarietyDistribution = null;
                }
            }

            // newItemVarietyDistributionDetailId is overwritten by each insert, so after the loop
            // it holds the id of the last row added for the last lot.
            foreach (Lot lot in item.Lots)
            {
                foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
                {
                    // Every existing detail id of the lot goes into both lists, so the caller
                    // receives all old ids of every lot.
                    itemVarietyDistributionDetailIdsToDelete.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
                    itemVarietyDistributionDetailIdsToChange.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
                }

                ItemVarietyDistributionDetail itemVarietyDistributionDetailDefault = new ItemVarietyDistributionDetail();
                itemVarietyDistributionDetailDefault.LotId = lot.LotId;
                itemVarietyDistributionDetailDefault.IsVoid = false;
                itemVarietyDistributionDetailDefault.VarietyDistribution = null;

                // QuantityOrdered is taken from the first old row flagged IsDefault. If the lot
                // has none, the new row keeps whatever quantity a new
                // ItemVarietyDistributionDetail starts with.
                foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
                {
                    if (itemVarietyDistributionDetail.IsDefault)
                    {
                        itemVarietyDistributionDetailDefault.QuantityOrdered = itemVarietyDistributionDetail.QuantityOrdered;
                        break;
                    }
                }

                // Passing by ref lets the next line read the id that
                // AddItemVarietyDistributionDetail copies back after the insert.
                this.AddItemVarietyDistributionDetail(ref itemVarietyDistributionDetailDefault);
                newItemVarietyDistributionDetailId = itemVarietyDistributionDetailDefault.ItemVarietyDistributionDetailId;
                if (modifiedVarietyDistribution != null)
                {
                    ItemVarietyDistributionDetail itemVarietyDistributionDetailVariety = new ItemVarietyDistributionDetail();
                    itemVarietyDistributionDetailVariety.LotId = lot.LotId;
                    itemVarietyDistributionDetailVariety.IsVoid = false;
                    itemVarietyDistributionDetailVariety.VarietyDistribution = modifiedVarietyDistribution;

                    // Sums the quantities of all non-default old rows into the one variety row.
                    // For example, a lot with a default row of 5 and non-default rows of 3 and 4
                    // gets a default row of 5 and a variety row of 7.
                    foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
                    {
                        if (itemVarietyDistributionDetail != null)
                        {
                            if (itemVarietyDistributionDetail.IsDefault == false)
                            {
                                // Non-default ids were already added to this list above, so they
                                // appear twice in the delete list.
                                itemVarietyDistributionDetailIdsToDelete.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
                                itemVarietyDistributionDetailVariety.QuantityOrdered = itemVarietyDistributionDetailVariety.QuantityOrdered + itemVarietyDistributionDetail.QuantityOrdered;
                            }
                        }
                    }

                    this.AddItemVarietyDistributionDetail(ref itemVarietyDistributionDetailVariety);
                    newItemVarietyDistributionDetailId = itemVarietyDistributionDetailVariety.ItemVarietyDistributionDetailId;
                }
            }
        }

        /// <summary>
        /// Does the same re-categorisation as UpdateItemVarietyDistributions for a single lot. It
        /// differs in how the variety row's quantity is summed, and it does not add non-default ids
        /// to the delete list a second time.
        /// </summary>
        public void CreateItemVarietyDistributionsToReferNewCategory(Lot lot, Category newCategory, ref List<long> itemVarietyDistributionDetailIdsToChange, ref long newItemVarietyDistributionDetailId, ref List<long> itemVarietyDistributionDetailIdsToDelete)
        {

            string modifiedVarietyDistribution = string.Empty;
            if (newCategory != null)
            {
                if (newCategory.VarietyFeatures.Count > 0)
                {
                    VarietyDistribution varietyDistribution = new VarietyDistribution();
                    ObservableCollection<VarietyValue> varietyValueList = new ObservableCollection<VarietyValue>();
                    foreach (VarietyFeature varietyFeature in newCategory.VarietyFeatures)
                    {
                        foreach (VarietyValue varietyValue in varietyFeature.VarietyValues)
                        {
                            if (varietyValue.IsDefault == true)
                            {
                                varietyValueList.Add(varietyValue);
                                break;
                            }
                        }
                    }
                    varietyDistribution.VarietyValueList = varietyValueList;
                    ItemVarietyDistributionDetail itemVarietyDistributionDetail = varietyDistribution.ToItemVarietyDistributionDetail();
                    modifiedVarietyDistribution = itemVarietyDistributionDetail.VarietyValueCombination.ToStroableText();
                }
                else
                {
                    modifiedVarietyDistribution = null;
                }
            }

            // Each old detail id of the lot is listed once in each list, for the caller to change
            // and delete.
            foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
            {
                itemVarietyDistributionDetailIdsToDelete.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
                itemVarietyDistributionDetailIdsToChange.Add(itemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
            }

            ItemVarietyDistributionDetail itemVarietyDistributionDetailDefault = new ItemVarietyDistributionDetail();
            itemVarietyDistributionDetailDefault.LotId = lot.LotId;
            itemVarietyDistributionDetailDefault.IsVoid = false;
            itemVarietyDistributionDetailDefault.VarietyDistribution = null;

            foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
            {
                if (itemVarietyDistributionDetail.IsDefault)
                {
                    itemVarietyDistributionDetailDefault.QuantityOrdered = itemVarietyDistributionDetail.QuantityOrdered;
                    break;
                }
            }

            // newItemVarietyDistributionDetailId first takes the default row's id and is then
            // replaced by the variety row's id when that row is added below.
            this.AddItemVarietyDistributionDetail(ref itemVarietyDistributionDetailDefault);
            newItemVarietyDistributionDetailId = itemVarietyDistributionDetailDefault.ItemVarietyDistributionDetailId;
            if (modifiedVarietyDistribution != null)
            {
                ItemVarietyDistributionDetail itemVarietyDistributionDetailVariety = new ItemVarietyDistributionDetail();
                itemVarietyDistributionDetailVariety.LotId = lot.LotId;
                itemVarietyDistributionDetailVariety.IsVoid = false;
                itemVarietyDistributionDetailVariety.VarietyDistribution = modifiedVarietyDistribution;
                // With exactly one old row, its quantity goes into the variety row whatever its
                // IsDefault flag is. A single default row of 8 therefore gives a default row of 8
                // and a variety row of 8.
                if (lot.ItemVarietyDistributionDetails.Count == 1)
                {
                    itemVarietyDistributionDetailVariety.QuantityOrdered = itemVarietyDistributionDetailVariety.QuantityOrdered + lot.ItemVarietyDistributionDetails[0].QuantityOrdered;
                }
                else
                {
                    // With zero or several old rows, only non-default quantities are summed, so a
                    // lot with no old rows gets a variety row whose quantity is its starting
                    // value.
                    foreach (ItemVarietyDistributionDetail itemVarietyDistributionDetail in lot.ItemVarietyDistributionDetails)
                    {
                        if (itemVarietyDistributionDetail != null)
                        {
                            if (itemVarietyDistributionDetail.IsDefault == false)
                            {
                                itemVarietyDistributionDetailVariety.QuantityOrdered = itemVarietyDistributionDetailVariety.QuantityOrdered + itemVarietyDistributionDetail.QuantityOrdered;
                            }
                        }
                    }
                }

                this.AddItemVarietyDistributionDetail(ref itemVarietyDistributionDetailVariety);
                newItemVarietyDistributionDetailId = itemVarietyDistributionDetailVariety.ItemVarietyDistributionDetailId;
            }
        }

        /// <summary>
        /// Returns total count of rows satisfying the given filter criteria; otherwise 0 if an error occurrs.
        /// </summary>
        /// <param name="itemVarietyDistributionDetailFilter">The criteria to filter itemVarietyDistributionDetails.</param>
        /// <returns>Total count of rows satisfying the filter criteria; otherwise 0 if an error occurrs.</returns>
        public int GetItemVarietyDistributionCount(ItemVarietyDistributionDetailFilter itemVarietyDistributionDetailFilter)
        {
            if (itemVarietyDistributionDetailFilter == null)
            {
                throw new ArgumentNullException("itemVarietyDistributionDetailFilter");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // All matching rows are loaded into a list before counting, so the count is taken
                // in memory rather than in the query. An empty match returns 0.
                int count = (from b in db.ItemVarietyDistributionDetails.Where(itemVarietyDistributionDetailFilter.Predicate) select b).ToList().Count;
                return count;
            }
            catch (Exception ex)
            {
                // Matched by message like the other lookups; any other failure also ends in 0
                // after HandleException.
                if (ex.Message == "Sequence contains no elements")
                    return 0;

                base.HandleException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Only forwards to the base implementation, so every handler in this class behaves as
        /// RepositoryBase defines.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            base.HandleException(ex);
        }

        /// <summary>
        /// Does nothing, because each method creates its own data context and the repository keeps
        /// none between calls.
        /// </summary>
        public void OnDispose()
        {
        }
        #endregion

        #endregion

        #region structure
        /// <summary>
        /// Holds the link between one variety value id and the feature it belongs to, used only
        /// inside GetModifiedVarietyValueCombination to put value ids in feature order.
        /// </summary>
        private struct FeatureValue
        {
            public long featureId;
            public long valueId;
        }
        #endregion
    }
}
