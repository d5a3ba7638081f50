using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class BillItemDetail
    /// <summary>
    /// Bill line in dbo.BillItemDetails: a quantity of one item variety
    /// (ItemVarietyDistributionDetail) sold on a Bill at a selling price. A bill holds at most
    /// one line per item variety.
    /// </summary>
    [Table(Name = "dbo.BillItemDetails")]
    public class BillItemDetail : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<BillItemDetail>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// This list drives both GetValidationError and IsValid, in this order.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "Quantity", "SellingPrice" };
        #endregion

        #region Fields
        private long _BillItemDetailId;
        private long _BillId;
        private long _ItemVarietyDistributionDetailId;
        private double _Quantity;
        private double _SellingPrice;

        /// <summary>
        /// The lot given before the item variety is known; the lot of the item variety is used
        /// once there is one.
        /// </summary>
        private Lot _lot;

        /// <summary>
        /// The last raw text entered, shown while the parsed value is the invalid sentinel.
        /// </summary>
        private string _quantityText = "";
        private string _sellingPriceText = "";

        private EntityRef<Bill> _Bill;
        private EntityRef<ItemVarietyDistributionDetail> _ItemVarietyDistributionDetail;
        #endregion

        #region Properties
        /// <summary>
        /// BillItemDetail Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_BillItemDetailId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long BillItemDetailId
        {
            get { return _BillItemDetailId; }
            set
            {
                if (_BillItemDetailId != value)
                {
                    this.SendPropertyChanging();
                    this._BillItemDetailId = value;
                    this.SendPropertyChanged("BillItemDetailId");
                }
            }
        }

        [Column(Storage = "_BillId", DbType = "BigInt NOT NULL")]
        public long BillId
        {
            get { return _BillId; }
            set
            {
                if (_BillId != value)
                {
                    // Once Bill has been loaded or assigned, BillId can only change through the
                    // Bill property.
                    if (this._Bill.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._BillId = value;
                    this.SendPropertyChanged("BillId");
                }
            }
        }

        /// <summary>
        /// The item code of the variety sold on this line.
        /// </summary>
        [Column(Storage = "_ItemVarietyDistributionDetailId", DbType = "BigInt NOT NULL")]
        public long ItemVarietyDistributionDetailId
        {
            get { return _ItemVarietyDistributionDetailId; }
            set
            {
                if (_ItemVarietyDistributionDetailId != value)
                {
                    if (this._ItemVarietyDistributionDetail.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ItemVarietyDistributionDetailId = value;
                    this.SendPropertyChanged("ItemVarietyDistributionDetailId");
                }
            }
        }

        [Column(Storage = "_Quantity", DbType = "Float NOT NULL")]
        public double Quantity
        {
            get { return _Quantity; }
            set
            {
                if (_Quantity != value)
                {
                    this.SendPropertyChanging();
                    this._Quantity = value;
                    this.SendPropertyChanged("Quantity");
                    this.SendPropertyChanged("Amount");
                }
            }
        }

        /// <summary>
        /// The price of one unit on this bill. It starts as the lot's selling price and is kept
        /// with the line, so a later change of the lot does not change the bill.
        /// </summary>
        [Column(Storage = "_SellingPrice", DbType = "Float NOT NULL")]
        public double SellingPrice
        {
            get { return _SellingPrice; }
            set
            {
                if (_SellingPrice != value)
                {
                    this.SendPropertyChanging();
                    this._SellingPrice = value;
                    this.SendPropertyChanged("SellingPrice");
                    this.SendPropertyChanged("Amount");
                }
            }
        }
        #endregion

        #region Associations Parent
        /// <summary>
        /// DeleteOnNull is set, so a line taken off a tracked bill is deleted on the next submit.
        /// </summary>
        [Association(Name = "Bill_BillItemDetail", Storage = "_Bill", ThisKey = "BillId", OtherKey = "BillId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Bill Bill
        {
            get
            {
                return this._Bill.Entity;
            }
            set
            {
                Bill previousValue = this._Bill.Entity;
                if (((previousValue != value) || (this._Bill.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Bill.Entity = null;
                        previousValue.BillItemDetails.Remove(this);
                    }
                    this._Bill.Entity = value;
                    if ((value != null))
                    {
                        value.BillItemDetails.Add(this);
                        this._BillId = value.BillId;
                    }
                    else
                    {
                        this._BillId = default(long);
                    }
                    this.SendPropertyChanged("Bill");
                }
            }
        }

        [Association(Name = "ItemVarietyDistributionDetail_BillItemDetail", Storage = "_ItemVarietyDistributionDetail", ThisKey = "ItemVarietyDistributionDetailId", OtherKey = "ItemVarietyDistributionDetailId", IsForeignKey = true)]
        public ItemVarietyDistributionDetail ItemVarietyDistributionDetail
        {
            get
            {
                return this._ItemVarietyDistributionDetail.Entity;
            }
            set
            {
                ItemVarietyDistributionDetail previousValue = this._ItemVarietyDistributionDetail.Entity;
                if (((previousValue != value) || (this._ItemVarietyDistributionDetail.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._ItemVarietyDistributionDetail.Entity = null;
                        previousValue.BillItemDetails.Remove(this);
                    }
                    this._ItemVarietyDistributionDetail.Entity = value;
                    if ((value != null))
                    {
                        value.BillItemDetails.Add(this);
                        this._ItemVarietyDistributionDetailId = value.ItemVarietyDistributionDetailId;
                    }
                    else
                    {
                        this._ItemVarietyDistributionDetailId = default(long);
                    }
                    this.SendPropertyChanged("ItemVarietyDistributionDetail");
                }
            }
        }
        #endregion

        #region Construction
        public BillItemDetail()
            : base()
        {
            this._Bill = default(EntityRef<Bill>);
            this._ItemVarietyDistributionDetail = default(EntityRef<ItemVarietyDistributionDetail>);
        }
        #endregion

        #region Events
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given BillItemDetail onto this instance; Bill and
        /// ItemVarietyDistributionDetail are not copied.
        /// </summary>
        /// <param name="srcBillItemDetail">BillItemDetail to be copied.</param>
        public void CloneFrom(ref BillItemDetail srcBillItemDetail)
        {
            this.BillItemDetailId = srcBillItemDetail.BillItemDetailId;
            this.BillId = srcBillItemDetail.BillId;
            this.ItemVarietyDistributionDetailId = srcBillItemDetail.ItemVarietyDistributionDetailId;
            this.Quantity = srcBillItemDetail.Quantity;
            this.SellingPrice = srcBillItemDetail.SellingPrice;
        }

        /// <summary>
        /// Sets the item variety sold on this line, with its lot and the lot's selling price.
        /// </summary>
        public void UpdateItemVarietyDistributionDetail(ItemVarietyDistributionDetail itemVarietyDistributionDetail)
        {
            this.ItemVarietyDistributionDetail = itemVarietyDistributionDetail;
            this.Lot = itemVarietyDistributionDetail.Lot;
        }

        /// <summary>
        /// The lot the item variety of this line belongs to. Setting it also takes the lot's
        /// selling price as the price of this line.
        /// </summary>
        public Lot Lot
        {
            get
            {
                if (this.ItemVarietyDistributionDetail != null)
                {
                    return this.ItemVarietyDistributionDetail.Lot;
                }
                return this._lot;
            }
            set
            {
                this._lot = value;
                if (value != null)
                {
                    this.SellingPrice = value.SellingPrice;
                }
            }
        }

        /// <summary>
        /// The quantity of this line as loaded, before any edits on the bill screen. Not stored.
        /// </summary>
        public double OriginalQuantity { get; set; }

        /// <summary>
        /// Quantity times selling price, rounded to two decimals.
        /// </summary>
        public double Amount
        {
            get
            {
                return Math.Round(this.Quantity * this.SellingPrice, 2);
            }
        }

        /// <summary>
        /// The item's name on bill, or its name when it has none.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.Lot == null)
                {
                    return String.Empty;
                }

                Item item = this.Lot.Item;
                if (item.ItemNameOnBill.IsEmpty())
                {
                    return item.ItemName;
                }
                return item.ItemNameOnBill;
            }
        }

        /// <summary>
        /// A line counts like its lot: lines of hidden lots are left out while the ExcludeHidden
        /// setting is on.
        /// </summary>
        public bool IsConsiderable
        {
            get
            {
                return this.Lot.IsConsiderable;
            }
        }

        public string QuantityText
        {
            get
            {
                // A failed parse shows the raw typed text.
                if (this.Quantity != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.Quantity);
                else
                    return this._quantityText;
            }
            set
            {
                if (value == this.Quantity.ToString())
                    return;

                try
                {
                    this.Quantity = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.Quantity = GlobalUtilities.InvalidNumber;
                }

                this._quantityText = value;
            }
        }

        public string SellingPriceText
        {
            get
            {
                if (this.SellingPrice != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.SellingPrice);
                else
                    return this._sellingPriceText;
            }
            set
            {
                if (value == this.SellingPrice.ToString())
                    return;

                try
                {
                    this.SellingPrice = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.SellingPrice = GlobalUtilities.InvalidNumber;
                }

                this._sellingPriceText = value;
            }
        }

        /// <summary>
        /// The quantity must be a number above 0.
        /// </summary>
        private string ValidateQuantity()
        {
            if (this.Quantity != GlobalUtilities.InvalidNumber)
            {
                if (this.QuantityText.IsNumeric(true, false))
                {
                    if (this.Quantity > 0)
                        return null;
                }
            }

            return StringResource.Error_BillItemDetail_InvalidQuantity;
        }

        /// <summary>
        /// The selling price must be a number of 0 or more.
        /// </summary>
        private string ValidateSellingPrice()
        {
            if (this.SellingPrice != GlobalUtilities.InvalidNumber)
            {
                if (this.SellingPriceText.IsNumeric(true, false))
                {
                    if (this.SellingPrice >= 0)
                        return null;
                }
            }

            return StringResource.Error_BillItemDetail_InvalidSellingPrice;
        }
        #endregion

        #region ModelBase Overrides

        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            switch (propertyName)
            {
                case "Quantity":
                    error = this.ValidateQuantity();
                    break;

                case "SellingPrice":
                    error = this.ValidateSellingPrice();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Sets a blank line: no quantity and no price yet.
        /// </summary>
        public void SetDefaultValues()
        {
            this.Quantity = 0;
            this.SellingPrice = 0;
            this.OriginalQuantity = 0;
        }

        /// <summary>
        /// Checks whether this line is valid. The list is not cleared: the bill collects the
        /// messages of the bill, of every line, of the discount and of the extra charge in one
        /// list.
        /// </summary>
        /// <param name="errors">List to which this line's error messages are added.</param>
        public override bool IsValid(ref List<string> errors)
        {
            int errorCount = errors.Count;
            string errString = null;
            foreach (string propName in ValidatedProperties)
            {
                errString = GetValidationError(propName);
                if (errString != null)
                {
                    errors.Add(errString);
                }
            }

            if (errors.Count != errorCount)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Interfaces Impl
        /// <summary>
        /// Two lines are equal when they sell the same item variety. The bill screen relies on
        /// this to match its lines with the stored ones, whose ids it does not know.
        /// </summary>
        public bool Equals(BillItemDetail other)
        {
            if (this.ItemVarietyDistributionDetailId == other.ItemVarietyDistributionDetailId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
    #endregion
}
