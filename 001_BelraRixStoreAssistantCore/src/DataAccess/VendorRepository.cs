/*
 * Stores, looks up and filters vendor records through a LINQ to SQL data context that each method
 * builds from the inherited connection string. Add, update and delete raise their matching event
 * only after SubmitChanges succeeds. Most failures are caught and passed to the overridden
 * HandleException, so callers usually get false, null or an empty list instead of an exception.
 * Only null arguments to UpdateVendor, DeleteVendor and GetVendors throw straight to the caller.
 */
namespace BelraRix.StoreAssistant.Core.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BelraRix.StoreAssistant.Core.Event;
    using BelraRix.StoreAssistant.Core.Filter;
    using BelraRix.StoreAssistant.Core.Helper;
    using BelraRix.StoreAssistant.Core.Model;
    using BelraRix.StoreAssistant.Core.Properties;
    using BelraRix.StoreAssistant.Core.BLL;

    public class VendorRepository : RepositoryBase
    {
        public event EventHandler<VendorAddedEventArgs> VendorAdded;

        public event EventHandler<VendorUpdatedEventArgs> VendorUpdated;

        public event EventHandler<VendorDeletedEventArgs> VendorDeleted;

        public VendorRepository()
        {
        }

        /// <summary>
        /// Sets both timestamps on the caller's vendor and inserts a separate copy of it. After the
        /// submit, the stored copy is cloned back so the caller's object matches the inserted row.
        /// On any failure the caller's object keeps only the new timestamps, and the method returns
        /// false.
        /// </summary>
        public bool AddVendor(ref Vendor vendor)
        {
            bool result = false;

            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                vendor.CreationDateTime = DateTime.Now;
                vendor.EditionDateTime = DateTime.Now;

                Vendor dbVendor = new Vendor();
                dbVendor.CloneFrom(ref vendor);
                dc.Vendors.InsertOnSubmit(dbVendor);
                dc.SubmitChanges();

                vendor.CloneFrom(ref dbVendor);

                result = true;

                if (this.VendorAdded != null)
                {
                    // Handlers receive the inserted copy, not the caller's object.
                    this.VendorAdded(this, new VendorAddedEventArgs(dbVendor));
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return result;
        }

        public bool UpdateVendor(Vendor vendor)
        {
            bool result = false;

            if (vendor == null)
            {
                throw new ArgumentNullException("vendor");
            }

            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // SingleOrDefault yields null when no row matches, and the method then returns
                // false without any message. It throws when more than one row matches, and that
                // failure is handled by the outer catch.
                Vendor dbVendor = dc.Vendors.Where(f => f.VendorId == vendor.VendorId).SingleOrDefault();

                if (dbVendor != null)
                {
                    // This inner catch takes failures from the copy and submit steps. The outer
                    // catch only sees failures from the lookup.
                    try
                    {
                        // The edit stamp is set on the caller's object before the clone, so it is
                        // carried into the tracked row that SubmitChanges writes.
                        vendor.EditionDateTime = DateTime.Now;

                        dbVendor.CloneFrom(ref vendor);

                        dc.SubmitChanges();
                        vendor.CloneFrom(ref dbVendor);

                        result = true;

                        if (this.VendorUpdated != null)
                        {
                            // The event carries the caller's vendor, already refreshed from the
                            // stored row.
                            this.VendorUpdated(this, new VendorUpdatedEventArgs(vendor));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return result;
        }

        public bool DeleteVendor(Vendor vendor)
        {
            bool result = false;

            if (vendor == null)
            {
                throw new ArgumentNullException("vendor");
            }

            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);
            try
            {
                Vendor dbVendor = dc.Vendors.Where(f => f.VendorId == vendor.VendorId).SingleOrDefault();

                if (dbVendor != null)
                {
                    try
                    {
                        dc.Vendors.DeleteOnSubmit(dbVendor);
                        dc.SubmitChanges();

                        result = true;

                        if (this.VendorDeleted != null)
                        {
                            // The event passes the caller's vendor rather than the deleted
                            // database row.
                            this.VendorDeleted(this, new VendorDeletedEventArgs(vendor));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns false both when no row has this id and when the query fails. A failed query is
        /// also reported through HandleException.
        /// </summary>
        public bool VendorExists(long vendorId)
        {
            bool result = false;

            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                Vendor dbVendor = dc.Vendors.Where(f => f.VendorId == vendorId).SingleOrDefault();

                if (dbVendor != null)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                this.HandleException(ex);
            }

            return result;
        }

        public Vendor GetVendor(long vendorId)
        {
            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                // Single throws when no row matches. The catch turns that exact message into a
                // plain null without reporting anything. Every other failure is handled and also
                // ends in null.
                Vendor vendor = dc.Vendors.Where(v => v.VendorId == vendorId).Single<Vendor>();

                return vendor;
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
        /// Chains every predicate of the filter into one query, which runs only once, at ToList.
        /// With no predicates, no query is made and an empty list is returned.
        /// </summary>
        public IList<Vendor> GetVendors(VendorFilter vendorFilter, ref AdvBackgroundWorker backgroundWorker)
        {
            if (vendorFilter == null)
            {
                throw new ArgumentNullException("vendorFilter");
            }

            List<Vendor> result = new List<Vendor>();

            StoreAssistantDataContext dc = new StoreAssistantDataContext(this.ConnectionString);

            try
            {
                int preCount = vendorFilter.Predicates.Count;
                // Integer division sets the step size. With 3 predicates the step is 33, and the
                // loop reports 33 and then 66. With a single predicate nothing is reported, and
                // with more than 100 predicates the step is 0.
                int progressIncrementalSize = preCount > 0 ? 100 / preCount : 0;
                int progressNextMilestone = progressIncrementalSize;

                if (vendorFilter.Predicates.Count > 0)
                {
                    // The first predicate is applied without a null check. Later null entries are
                    // skipped, but they still advance the progress report.
                    var dbCollection = dc.Vendors.Where(vendorFilter.Predicates[0]).
                        Select(v => v);

                    for (int i = 1; i < vendorFilter.Predicates.Count; i++)
                    {
                        if (vendorFilter.Predicates[i] != null)
                        {
                            dbCollection = dbCollection.Where(vendorFilter.Predicates[i]).
                                Select(v => v);
                        }

                        if (backgroundWorker != null)
                        {
                            backgroundWorker.ReportProgress(progressNextMilestone);
                            progressNextMilestone += progressIncrementalSize;
                        }
                    }

                    result = dbCollection.ToList<Vendor>();
                }
            }
            catch (Exception ex)
            {
                // On any failure, result still holds the empty list it started with, because the
                // assignment from ToList never took place.
                if (ex.Message == "Sequence contains no elements")
                {
                   // do nothing
                }
                else
                {
                    this.HandleException(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Matches the database error text. A duplicate vendor name within a firm shows an error
        /// box with a Close button. A failed check on the creation and edition date order is
        /// reported with a note to check the system date. Everything else goes to the base handler.
        /// </summary>
        protected override void HandleException(Exception ex)
        {
            if (ex.Message.StartsWith("Violation of UNIQUE KEY constraint 'UK_Vendors_VendorName_FirmId'"))
            {
                MessageBoxInvoker.Instance.ShowError(
                    StringResource.Error_Vendor_VendorName_AlreadyExists,
                    StringResource.Close);
            }
            else if (ex.Message.Contains("Vendors_CK_CreationDateTime_EditionDateTime"))
            {
                BelraRix.StoreAssistant.Core.BLL.ExceptionExtension.ReportException(
                    ex,
                    StringResource.Vendor + GlobalUtilities.Space +
                    StringResource.Error_CanNotBeEdited_Partial + GlobalUtilities.Space +
                    StringResource.Error_Check_System_DateTime);
            }
            else
            {
                base.HandleException(ex);
            }
        }

        /// <summary>
        /// The body is empty because no context outlives a call: each method creates its own.
        /// </summary>
        public void OnDispose()
        {
        }
    }
}
