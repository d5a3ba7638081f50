/*
 * Keeps bill discounts in the database through add, update and delete calls that each open a new
 * StoreAssistantDataContext on the inherited ConnectionString, so no row or change is shared
 * between calls. Update and delete look the row up by DiscountId and change that tracked row,
 * while add inserts a fresh copy. Failures inside the try blocks go to HandleException and give
 * false; only a null argument to update or delete throws to the caller. Each event fires after
 * SubmitChanges has succeeded.
 */
using System;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Event;

namespace BelraRix.StoreAssistant.Core.DataAccess
{
    /// <summary>
    /// Repository for the discounts of bills, in the same pattern as ExtraChargeRepository.
    /// </summary>
    public class DiscountRepository : RepositoryBase
    {
        public DiscountRepository()
        {
        }

        #region Events

        /// <summary>
        /// Handlers run synchronously inside the try, so an exception from a handler goes to
        /// HandleException while the method still returns true.
        /// </summary>
        public event EventHandler<DiscountAddedEventArgs> DiscountAdded;
        public event EventHandler<DiscountUpdatedEventArgs> DiscountUpdated;
        public event EventHandler<DiscountDeletedEventArgs> DiscountDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a copy of the caller's object and copies the saved state back, so the caller
        /// gets the generated id. DiscountAdded is raised only after a successful submit.
        /// </summary>
        public bool AddDiscount(ref Discount discount)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Only this new object is attached to the context; the caller's instance stays
                // untracked and just receives the copied values.
                Discount newDiscount = new Discount();

                newDiscount.CloneFrom(ref discount);

                db.Discounts.InsertOnSubmit(newDiscount);
                db.SubmitChanges();

                discount.CloneFrom(ref newDiscount);
                isSuccess = true;

                if (DiscountAdded != null)
                {
                    // Subscribers get the context's copy, not the object the caller passed in.
                    this.DiscountAdded(this, new DiscountAddedEventArgs(newDiscount));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns false without raising an event when no row has the discount's id.
        /// </summary>
        public bool UpdateDiscount(Discount discount)
        {
            bool isSuccess = false;

            // This check sits outside the try, so the ArgumentNullException reaches the caller
            // instead of HandleException.
            if (discount == null)
            {
                throw new ArgumentNullException("discount");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // SingleOrDefault gives null when no row matches and throws when more than one
                // does; that exception is caught by the outer handler.
                Discount dbDiscount = (from d in db.Discounts
                                       where d.DiscountId == discount.DiscountId
                                       select d).SingleOrDefault<Discount>();

                if (dbDiscount != null)
                {
                    // The inner try covers copying, submitting and raising the event, and the
                    // outer one covers the lookup; both send failures to HandleException, and a
                    // failed submit leaves isSuccess false.
                    try
                    {
                        // Copying onto the tracked row is what lets SubmitChanges see the changes;
                        // the copy back then gives the caller the stored state.
                        dbDiscount.CloneFrom(ref discount);
                        db.SubmitChanges();

                        discount.CloneFrom(ref dbDiscount);

                        isSuccess = true;

                        if (DiscountUpdated != null)
                        {
                            // The event carries the caller's object, which by now holds the saved
                            // values.
                            this.DiscountUpdated(this, new DiscountUpdatedEventArgs(discount));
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
        /// Returns false without raising an event when no row has the discount's id.
        /// </summary>
        public bool DeleteDiscount(Discount discount)
        {
            bool isSuccess = false;

            if (discount == null)
            {
                throw new ArgumentNullException("discount");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Discount dbDiscount = (from d in db.Discounts
                                       where d.DiscountId == discount.DiscountId
                                       select d).SingleOrDefault<Discount>();

                if (dbDiscount != null)
                {
                    try
                    {
                        db.Discounts.DeleteOnSubmit(dbDiscount);
                        db.SubmitChanges();
                        isSuccess = true;

                        if (DiscountDeleted != null)
                        {
                            // The event carries the caller's object, because the deleted row is no
                            // longer in the database.
                            this.DiscountDeleted(this, new DiscountDeletedEventArgs(discount));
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

        public void OnDispose()
        {
        }

        #endregion
    }
}
