/*
 * Exposes the entity tables of the StoreAssistant database as typed LINQ to SQL tables, all built
 * the same way: a read-only property hands back GetTable<T>() for its entity. Queries written
 * against these properties are turned into SQL and run only when enumerated. Entities they return
 * are tracked by this context, so edits made through their change-notifying setters are written
 * back when SubmitChanges is called on the same context.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// LINQ to SQL context over the StoreAssistant database. The tables are mapped by the
    /// [Table], [Column] and [Association] attributes of the entities; the schema is
    /// Database/StoreAssistant.sql.
    /// </summary>
    public class StoreAssistantDataContext : DataContext
    {
        /// <summary>
        /// One attribute mapping source is shared by every context, so the mapping is read from
        /// the entity types only once.
        /// </summary>
        private static MappingSource mappingSource = new AttributeMappingSource();

        #region Constructors

        /// <summary>
        /// The string is handed straight to DataContext, which takes either a connection string or
        /// a database file name, together with the shared attribute mapping source.
        /// </summary>
        public StoreAssistantDataContext(string connection)
            : base(connection, mappingSource)
        {
        }

        #endregion

        #region Tables

        /// <summary>
        /// The property builds no query itself; the table it reads is the one named in the entity's
        /// [Table] attribute, and associations such as Bill to BillItemDetail follow the entities'
        /// [Association] attributes.
        /// </summary>
        public Table<BillItemDetail> BillItemDetails
        {
            get
            {
                return this.GetTable<BillItemDetail>();
            }
        }

        public Table<Bill> Bills
        {
            get
            {
                return this.GetTable<Bill>();
            }
        }

        public Table<Category> Categories
        {
            get
            {
                return this.GetTable<Category>();
            }
        }

        public Table<Discount> Discounts
        {
            get
            {
                return this.GetTable<Discount>();
            }
        }

        public Table<ExtraCharge> ExtraCharges
        {
            get
            {
                return this.GetTable<ExtraCharge>();
            }
        }

        public Table<Firm> Firms
        {
            get
            {
                return this.GetTable<Firm>();
            }
        }

        public Table<FYInfo> FYInfos
        {
            get
            {
                return this.GetTable<FYInfo>();
            }
        }

        public Table<IncentiveRate> IncentiveRates
        {
            get
            {
                return this.GetTable<IncentiveRate>();
            }
        }

        public Table<Item> Items
        {
            get
            {
                return this.GetTable<Item>();
            }
        }

        public Table<ItemVarietyDistributionDetail> ItemVarietyDistributionDetails
        {
            get
            {
                return this.GetTable<ItemVarietyDistributionDetail>();
            }
        }

        public Table<Lot> Lots
        {
            get
            {
                return this.GetTable<Lot>();
            }
        }

        /// <summary>
        /// Staff read through this table come with Bills, IncentiveRates and Firm wired up by the
        /// Staff constructor, so those collections load from the same context.
        /// </summary>
        public Table<Staff> Staffs
        {
            get
            {
                return this.GetTable<Staff>();
            }
        }

        public Table<Tax> Taxes
        {
            get
            {
                return this.GetTable<Tax>();
            }
        }

        /// <summary>
        /// Rows come back as User entities, filled straight into their storage fields by the
        /// mapping.
        /// </summary>
        public Table<User> Users
        {
            get
            {
                return this.GetTable<User>();
            }
        }

        public Table<VarietyFeature> VarietyFeatures
        {
            get
            {
                return this.GetTable<VarietyFeature>();
            }
        }

        public Table<VarietyValue> VarietyValues
        {
            get
            {
                return this.GetTable<VarietyValue>();
            }
        }

        public Table<Vendor> Vendors
        {
            get
            {
                return this.GetTable<Vendor>();
            }
        }

        #endregion
    }
}
