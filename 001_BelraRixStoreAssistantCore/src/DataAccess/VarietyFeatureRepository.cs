/*
 * Reads and writes VarietyFeature rows through a LINQ to SQL data context, building one new
 * context per call from the inherited ConnectionString. Add, update and delete each submit a
 * single change, set a bool result and raise their event only after SubmitChanges succeeds. Errors
 * from queries and submits go to HandleException. That handler shows a message box for the
 * duplicate-name unique key and defers everything else to the base class. Update and delete match
 * on VarietyFeatureId and report false when no row has it, and GetVarietyFeature returns null in
 * that case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using System.Linq.Expressions;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    public class VarietyFeatureRepository : RepositoryBase
    {
        public VarietyFeatureRepository()
        {
        }

        #region Events

        /// <summary>
        /// Handlers run inside the try block after isSuccess is set, so a handler that throws is
        /// passed to HandleException and the method still returns true.
        /// </summary>
        public event EventHandler<VarietyFeatureAddedEventArgs> VarietyFeatureAdded;
        public event EventHandler<VarietyFeatureUpdatedEventArgs> VarietyFeatureUpdated;
        public event EventHandler<VarietyFeatureDeletedEventArgs> VarietyFeatureDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a copy of the argument and then, through the ref parameter, copies the submitted
        /// entity back so the caller's object reflects the row after insert. No timestamps are set
        /// here, so values are stored as given.
        /// </summary>
        public bool AddVarietyFeature(ref VarietyFeature varietyFeature)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {

                // The caller's object never becomes attached to this context; only this copy is
                // inserted.
                VarietyFeature newVarietyFeature = new VarietyFeature();

                newVarietyFeature.CloneFrom(ref varietyFeature);

                db.VarietyFeatures.InsertOnSubmit(newVarietyFeature);
                db.SubmitChanges();

                varietyFeature.CloneFrom(ref newVarietyFeature);
                isSuccess = true;

                if (VarietyFeatureAdded != null)
                {
                    // The event gets the inserted entity rather than the caller's object.
                    this.VarietyFeatureAdded(this, new VarietyFeatureAddedEventArgs(newVarietyFeature));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Overwrites the stored row that has the same VarietyFeatureId; with no such row it
        /// returns false and raises no event.
        /// </summary>
        public bool UpdateVarietyFeature(VarietyFeature varietyFeature)
        {
            bool isSuccess = false;

            if (varietyFeature == null)
            {
                throw new ArgumentNullException("varietyFeature");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Yields null for no match; two rows sharing one id would make it throw, and the
                // outer handler catches that.
                VarietyFeature dbVarietyFeature = (from f in db.VarietyFeatures where
                                           f.VarietyFeatureId == varietyFeature.VarietyFeatureId select f).SingleOrDefault<VarietyFeature>();

                if (dbVarietyFeature != null)
                {

                    // The inner catch covers copying and submitting and the outer catch covers the
                    // lookup, so both report through HandleException and return false unless
                    // isSuccess was already set.
                    try
                    {
                        dbVarietyFeature.CloneFrom(ref varietyFeature);
                        db.SubmitChanges();

                        // Copies the tracked entity back so the event and the caller see the
                        // submitted state.
                        varietyFeature.CloneFrom(ref dbVarietyFeature);

                        isSuccess = true;

                        if (VarietyFeatureUpdated != null)
                        {
                            this.VarietyFeatureUpdated(this, new VarietyFeatureUpdatedEventArgs(varietyFeature));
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
            return isSuccess;
        }

        /// <summary>
        /// Only the argument's id selects the row to delete. A missing row is not an error and just
        /// gives false.
        /// </summary>
        public bool DeleteVarietyFeature(VarietyFeature varietyFeature)
        {
            bool isSuccess = false;
            if (varietyFeature == null)
            {
                throw new ArgumentNullException("varietyFeature");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                VarietyFeature dbVarietyFeature = (from f in db.VarietyFeatures where
                                           f.VarietyFeatureId == varietyFeature.VarietyFeatureId select f).SingleOrDefault<VarietyFeature>();

                if (dbVarietyFeature != null)
                {
                    try
                    {
                        db.VarietyFeatures.DeleteOnSubmit(dbVarietyFeature);
                        db.SubmitChanges();
                        isSuccess = true;

                        if (VarietyFeatureDeleted != null)
                        {
                            // The event carries the caller's object, not the tracked entity that
                            // was just deleted.
                            this.VarietyFeatureDeleted(this, new VarietyFeatureDeletedEventArgs(varietyFeature));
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
            return isSuccess;
        }

        /// <summary>
        /// Example: id 7 with one matching row gives true, and with no row gives false. A query
        /// exception is handled and also gives false, so false does not prove the row is absent.
        /// </summary>
        public bool VarietyFeatureExists(long varietyFeatureId)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                VarietyFeature dbVarietyFeature = (from f in db.VarietyFeatures
                                           where f.VarietyFeatureId == varietyFeatureId
                                           select f).SingleOrDefault<VarietyFeature>();

                if (dbVarietyFeature != null)
                {
                    isSuccess = true;
                }

            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return isSuccess;
        }

        public VarietyFeature GetVarietyFeature(long varietyFeatureId)
        {
            VarietyFeature varietyFeature;
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws when nothing matches, and the catch below turns that case,
                // recognised by its message text, into null.
                varietyFeature = (from u in db.VarietyFeatures
                          where u.VarietyFeatureId == varietyFeatureId
                          select u).Single();

                return varietyFeature;
            }
            catch (Exception ex)
            {
                // The comparison is on the exact message text, so only that wording maps straight
                // to null. Other failures are handled first and then also yield null.
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    this.HandleException(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the filter's predicate with no ordering, so row order is whatever the database
        /// returns. An empty match yields an empty list and a handled error yields null.
        /// </summary>
        public IList<VarietyFeature> GetVarietyFeatures(VarietyFeatureFilter varietyFeatureFilter)
        {
            if (varietyFeatureFilter == null)
            {
                throw new ArgumentNullException("varietyFeatureFilter");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                return (from v in db.VarietyFeatures.Where(varietyFeatureFilter.Predicate) select v).ToList();
            }
            catch (Exception ex)
            {
                if (ex.Message == "Sequence contains no elements")
                {
                    return null;
                }
                else
                {
                    this.HandleException(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Only a violation of the unique key on VarietyFeatureName and CategoryId gets a specific
        /// message. The prefix test relies on the SQL Server error text.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_VarietyFeatures_VarietyFeatureName_CategoryId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_VarietyFeature_VarietyFeatureName_AlreadyExists, StringResource.Close);
            }
            else
            {
                base.HandleException(ex);
            }
        }

        /// <summary>
        /// Nothing to release here, because contexts are created per call.
        /// </summary>
        public void OnDispose()
        {

        }

        #endregion
    }
}
