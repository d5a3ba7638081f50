/*
 * Reads and writes Tax rows through a LINQ to SQL data context, and each public method opens its
 * own context from the inherited ConnectionString. Add, update and delete each submit one change
 * and report success as a bool. Each raises its matching event only after SubmitChanges returns.
 * Exceptions from queries and submits are routed to HandleException, which turns known constraint
 * violations into user-facing messages and passes the rest to the base class. Null arguments to
 * update, delete and GetTaxes throw ArgumentNullException before any database work, and a lookup
 * with no matching row returns null or false.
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
    public class TaxRepository : RepositoryBase
    {
        public TaxRepository()
        {
        }

        #region Events

        /// <summary>
        /// Handlers run inside the try block after isSuccess is set, so a handler that throws is
        /// passed to HandleException and the method still returns true.
        /// </summary>
        public event EventHandler<TaxAddedEventArgs> TaxAdded;
        public event EventHandler<TaxUpdatedEventArgs> TaxUpdated;
        public event EventHandler<TaxDeletedEventArgs> TaxDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Takes the tax by ref so the inserted entity's state after SubmitChanges can be copied
        /// back into the caller's object; returns true once the row is submitted.
        /// </summary>
        public bool AddTax(ref Tax tax)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // Both stamps use the local clock and are set on the caller's object first, so the
                // copy below carries them into the inserted entity.
                tax.CreationDateTime = DateTime.Now;
                tax.EditionDateTime = DateTime.Now;

                // A fresh entity is inserted instead of the caller's object, so the caller's
                // instance is never attached to this data context.
                Tax newTax = new Tax();

                newTax.CloneFrom(ref tax);

                db.Taxes.InsertOnSubmit(newTax);
                db.SubmitChanges();

                // Copies the submitted entity back so the caller's object sees any values set
                // during the insert.
                tax.CloneFrom(ref newTax);
                isSuccess = true;

                if (TaxAdded != null)
                {
                    // The event carries the attached entity newTax, not the caller's object.
                    this.TaxAdded(this, new TaxAddedEventArgs(newTax));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Finds the stored row by TaxId and overwrites it with the caller's values; if no row has
        /// that id, it returns false and raises no event.
        /// </summary>
        public bool UpdateTax(Tax tax)
        {
            bool isSuccess = false;

            if (tax == null)
            {
                throw new ArgumentNullException("tax");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                // SingleOrDefault gives null when nothing matches and throws when more than one
                // row matches; that throw lands in the outer catch.
                Tax dbTax = (from f in db.Taxes where
                                           f.TaxId == tax.TaxId select f).SingleOrDefault<Tax>();

                if (dbTax != null)
                {

                    // The inner catch covers the copy and submit, and the outer one covers the
                    // lookup; both end in HandleException.
                    try
                    {
                        // Stamped on the caller's object before the copy, so the object keeps the
                        // new time even if the submit fails.
                        tax.EditionDateTime = DateTime.Now;

                        dbTax.CloneFrom(ref tax);
                        db.SubmitChanges();

                        // Copies the tracked entity back so the caller's object and the event
                        // match what was submitted.
                        tax.CloneFrom(ref dbTax);

                        isSuccess = true;

                        if (TaxUpdated != null)
                        {
                            this.TaxUpdated(this, new TaxUpdatedEventArgs(tax));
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
        /// Only TaxId selects the row to delete, and no other field of the argument is compared; a
        /// missing row gives false with no event.
        /// </summary>
        public bool DeleteTax(Tax tax)
        {
            bool isSuccess = false;
            if (tax == null)
            {
                throw new ArgumentNullException("tax");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Tax dbTax = (from f in db.Taxes where
                                           f.TaxId == tax.TaxId select f).SingleOrDefault<Tax>();

                if (dbTax != null)
                {
                    try
                    {
                        db.Taxes.DeleteOnSubmit(dbTax);
                        db.SubmitChanges();
                        isSuccess = true;

                        if (TaxDeleted != null)
                        {
                            // The event carries the caller's object, because the tracked entity
                            // has just been deleted.
                            this.TaxDeleted(this, new TaxDeletedEventArgs(tax));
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
        /// Returns true only when exactly one row has the id. Zero rows give false, and two rows
        /// make SingleOrDefault throw, which goes to HandleException and also yields false.
        /// </summary>
        public bool TaxExists(long taxId)
        {
            bool isSuccess = false;

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);

            try
            {
                Tax dbTax = (from f in db.Taxes
                                           where f.TaxId == taxId
                                           select f).SingleOrDefault<Tax>();

                if (dbTax != null)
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

        public Tax GetTax(long taxId)
        {
            Tax tax;
            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                // Single throws when no row matches. The catch spots that case by its message and
                // returns null, while other errors go through HandleException before null is
                // returned.
                tax = (from u in db.Taxes
                          where u.TaxId == taxId
                          select u).Single();

                return tax;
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
        /// Returns the rows matching the filter's predicate, ordered by TaxCode. An empty match
        /// gives an empty list, and a handled error gives null.
        /// </summary>
        public IList<Tax> GetTaxes(TaxFilter taxFilter)
        {
            if (taxFilter == null)
            {
                throw new ArgumentNullException("taxFilter");
            }

            StoreAssistantDataContext db = new StoreAssistantDataContext(ConnectionString);
            try
            {
                List<Tax> taxes = (from f in db.Taxes.Where(taxFilter.Predicate) orderby f.TaxCode select f).ToList();

                return  taxes;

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
        /// Matches SQL Server error text: each named unique key is tested by prefix and gets its
        /// own message box, and the timestamp check constraint, found anywhere in the message, gets
        /// a composed report.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Taxes_TaxName_FirmId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_TaxName_AlreadyExists, StringResource.Close);
            }
            else if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Taxes_TaxCode_FirmId'"))
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_TaxCode_AlreadyExists, StringResource.Close);
            }
            else if (ex.Message.Contains("Taxes_CK_CreationDateTime_EditionDateTime"))
            {
                // Joins three resource strings with single spaces: the entity name, the
                // cannot-be-edited text and the system date-time hint.
                string errorMessage = StringResource.Tax + GlobalUtilities.Space +
                                                    StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space + StringResource.Error_Check_System_DateTime;

                ex.ReportException(errorMessage);
            }
            else
            {
                base.HandleException(ex);
            }
        }

        /// <summary>
        /// Holds nothing to release, since each method builds its own data context.
        /// </summary>
        public void OnDispose()
        {

        }

        #endregion
    }
}
