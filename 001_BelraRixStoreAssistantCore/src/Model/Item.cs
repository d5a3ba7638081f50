using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class Item
    /// <summary>
    /// Item row in dbo.Items, filed under a Category and bought in Lots. Stock and latest prices
    /// are worked out from the lots, not stored.
    /// </summary>
    [Table(Name = "dbo.Items")]
    public class Item : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<Item>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        public const int MinItemNameLength = 1;
        public const int MaxItemNameLength = 64;
        public const int MinShortCodeLength = 1;
        public const int MaxShortCodeLength = 32;
        public const int MinItemNameOnBillLength = 0;
        public const int MaxItemNameOnBillLength = 64;
        public const int MinManufacturerLength = 0;
        public const int MaxManufacturerLength = 64;
        /// <summary>
        /// This list drives both GetValidationError and IsValid, in this order.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "ItemName", "ShortCode", "ItemNameOnBill", "Manufacturer", "DefaultQuantity", "MinQtyForLowStockAlert" };
        #endregion

        #region Fields
        private long _ItemId;
        private string _ItemName;
        private string _ShortCode;
        private string _ItemNameOnBill;
        private string _Manufacturer;
        private double _DefaultQuantity;
        private bool _IsIncentivable;
        private bool _IsLowStockAlert;
        private double _MinQtyForLowStockAlert;
        private long _CategoryId;
        private DateTime _CreationDateTime;
        private DateTime _EditionDateTime;

        /// <summary>
        /// The last raw text entered, shown while the parsed value is the invalid sentinel.
        /// </summary>
        private string _defaultQuantityText = "";
        private string _minQtyForLowStockAlertText = "";

        private EntitySet<Lot> _Lots;
        private EntityRef<Category> _Category;
        #endregion

        #region Properties
        /// <summary>
        /// Item Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_ItemId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long ItemId
        {
            get { return _ItemId; }
            set
            {
                if (_ItemId != value)
                {
                    this.SendPropertyChanging();
                    this._ItemId = value;
                    this.SendPropertyChanged("ItemId");
                }
            }
        }

        [Column(Storage = "_ItemName", DbType = "VarChar(64) NOT NULL", CanBeNull = false)]
        public string ItemName
        {
            get { return _ItemName; }
            set
            {
                if (_ItemName != value)
                {
                    this.SendPropertyChanging();
                    this._ItemName = value;
                    this.SendPropertyChanged("ItemName");
                }
            }
        }

        [Column(Storage = "_ShortCode", DbType = "VarChar(32) NOT NULL", CanBeNull = false)]
        public string ShortCode
        {
            get { return _ShortCode; }
            set
            {
                if (_ShortCode != value)
                {
                    this.SendPropertyChanging();
                    this._ShortCode = value;
                    this.SendPropertyChanged("ShortCode");
                }
            }
        }

        [Column(Storage = "_ItemNameOnBill", DbType = "VarChar(64)")]
        public string ItemNameOnBill
        {
            get { return _ItemNameOnBill; }
            set
            {
                if (_ItemNameOnBill != value)
                {
                    this.SendPropertyChanging();
                    this._ItemNameOnBill = value;
                    this.SendPropertyChanged("ItemNameOnBill");
                }
            }
        }

        [Column(Storage = "_Manufacturer", DbType = "VarChar(64)")]
        public string Manufacturer
        {
            get { return _Manufacturer; }
            set
            {
                if (_Manufacturer != value)
                {
                    this.SendPropertyChanging();
                    this._Manufacturer = value;
                    this.SendPropertyChanged("Manufacturer");
                }
            }
        }

        /// <summary>
        /// The quantity a bill line starts with when the item code is entered.
        /// </summary>
        [Column(Storage = "_DefaultQuantity", DbType = "Float NOT NULL")]
        public double DefaultQuantity
        {
            get { return _DefaultQuantity; }
            set
            {
                if (_DefaultQuantity != value)
                {
                    this.SendPropertyChanging();
                    this._DefaultQuantity = value;
                    this.SendPropertyChanged("DefaultQuantity");
                }
            }
        }

        /// <summary>
        /// Whether sales of this item count towards the staff's normal incentive.
        /// </summary>
        [Column(Storage = "_IsIncentivable", DbType = "Bit NOT NULL")]
        public bool IsIncentivable
        {
            get { return _IsIncentivable; }
            set
            {
                if (_IsIncentivable != value)
                {
                    this.SendPropertyChanging();
                    this._IsIncentivable = value;
                    this.SendPropertyChanged("IsIncentivable");
                }
            }
        }

        [Column(Storage = "_IsLowStockAlert", DbType = "Bit NOT NULL")]
        public bool IsLowStockAlert
        {
            get { return _IsLowStockAlert; }
            set
            {
                if (_IsLowStockAlert != value)
                {
                    this.SendPropertyChanging();
                    this._IsLowStockAlert = value;
                    this.SendPropertyChanged("IsLowStockAlert");
                }
            }
        }

        /// <summary>
        /// A stock at or below this quantity raises a low stock alert when IsLowStockAlert is set.
        /// </summary>
        [Column(Storage = "_MinQtyForLowStockAlert", DbType = "Float NOT NULL")]
        public double MinQtyForLowStockAlert
        {
            get { return _MinQtyForLowStockAlert; }
            set
            {
                if (_MinQtyForLowStockAlert != value)
                {
                    this.SendPropertyChanging();
                    this._MinQtyForLowStockAlert = value;
                    this.SendPropertyChanged("MinQtyForLowStockAlert");
                }
            }
        }

        [Column(Storage = "_CategoryId", DbType = "BigInt NOT NULL")]
        public long CategoryId
        {
            get { return _CategoryId; }
            set
            {
                if (_CategoryId != value)
                {
                    // Once Category has been loaded or assigned, CategoryId can only change
                    // through the Category property.
                    if (this._Category.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._CategoryId = value;
                    this.SendPropertyChanged("CategoryId");
                }
            }
        }

        [Column(Storage = "_CreationDateTime", DbType = "DateTime NOT NULL")]
        public DateTime CreationDateTime
        {
            get { return _CreationDateTime; }
            set
            {
                if (_CreationDateTime != value)
                {
                    this.SendPropertyChanging();
                    this._CreationDateTime = value;
                    this.SendPropertyChanged("CreationDateTime");
                }
            }
        }

        [Column(Storage = "_EditionDateTime", DbType = "DateTime NOT NULL")]
        public DateTime EditionDateTime
        {
            get { return _EditionDateTime; }
            set
            {
                if (_EditionDateTime != value)
                {
                    this.SendPropertyChanging();
                    this._EditionDateTime = value;
                    this.SendPropertyChanged("EditionDateTime");
                }
            }
        }
        #endregion

        #region Associations Collection
        [Association(Name = "Item_Lot", Storage = "_Lots", ThisKey = "ItemId", OtherKey = "ItemId")]
        public EntitySet<Lot> Lots
        {
            get
            {
                return this._Lots;
            }
            set
            {
                this._Lots.Assign(value);
            }
        }
        #endregion

        #region Associations Parent
        [Association(Name = "Category_Item", Storage = "_Category", ThisKey = "CategoryId", OtherKey = "CategoryId", IsForeignKey = true)]
        public Category Category
        {
            get
            {
                return this._Category.Entity;
            }
            set
            {
                Category previousValue = this._Category.Entity;
                if (((previousValue != value) || (this._Category.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // This side is cleared before the old category's Items is updated, so
                        // the detach callback finds nothing left to undo.
                        this._Category.Entity = null;
                        previousValue.Items.Remove(this);
                    }
                    this._Category.Entity = value;
                    if ((value != null))
                    {
                        value.Items.Add(this);
                        this._CategoryId = value.CategoryId;
                    }
                    else
                    {
                        this._CategoryId = default(long);
                    }
                    this.SendPropertyChanged("Category");
                }
            }
        }
        #endregion

        #region Construction
        public Item()
            : base()
        {
            // The callbacks set Lot.Item whenever a lot is added to or removed from this set.
            this._Lots = new EntitySet<Lot>(new Action<Lot>(this.attach_Lots), new Action<Lot>(this.detach_Lots));
            this._Category = default(EntityRef<Category>);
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

        private void attach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.Item = this;
        }

        private void detach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.Item = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given Item onto this instance; Lots and Category are
        /// not copied.
        /// </summary>
        /// <param name="srcItem">Item to be copied.</param>
        public void CloneFrom(ref Item srcItem)
        {
            this.ItemId = srcItem.ItemId;
            this.ItemName = srcItem.ItemName;
            this.ShortCode = srcItem.ShortCode;
            this.ItemNameOnBill = srcItem.ItemNameOnBill;
            this.Manufacturer = srcItem.Manufacturer;
            this.DefaultQuantity = srcItem.DefaultQuantity;
            this.IsIncentivable = srcItem.IsIncentivable;
            this.IsLowStockAlert = srcItem.IsLowStockAlert;
            this.MinQtyForLowStockAlert = srcItem.MinQtyForLowStockAlert;
            this.CategoryId = srcItem.CategoryId;
            this.CreationDateTime = srcItem.CreationDateTime;
            this.EditionDateTime = srcItem.EditionDateTime;
        }

        /// <summary>
        /// The stock of all considerable lots, so hidden lots count only when the ExcludeHidden
        /// setting is off.
        /// </summary>
        public double QuantityInStock
        {
            get
            {
                double quantityInStock = 0;
                foreach (Lot lot in this.Lots)
                {
                    if (lot.IsConsiderable)
                    {
                        quantityInStock += lot.QuantityInStock;
                    }
                }
                return quantityInStock;
            }
        }

        /// <summary>
        /// The purchase price of the latest considerable lot, or 0 when there is none.
        /// </summary>
        public double LatestPurchasePrice
        {
            get
            {
                Lot latestLot = this.LatestLot;
                if (latestLot != null)
                {
                    return latestLot.PurchasePrice;
                }
                return 0;
            }
        }

        /// <summary>
        /// The selling price of the latest considerable lot, or 0 when there is none.
        /// </summary>
        public double LatestSellingPrice
        {
            get
            {
                Lot latestLot = this.LatestLot;
                if (latestLot != null)
                {
                    return latestLot.SellingPrice;
                }
                return 0;
            }
        }

        public string IsIncentivableText
        {
            get
            {
                if (this.IsIncentivable)
                    return StringResource.Yes;
                else
                    return StringResource.No;
            }
        }

        public string DefaultQuantityText
        {
            get
            {
                // A failed parse shows the raw typed text.
                if (this.DefaultQuantity != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.DefaultQuantity);
                else
                    return this._defaultQuantityText;
            }
            set
            {
                if (value == this.DefaultQuantity.ToString())
                    return;

                try
                {
                    this.DefaultQuantity = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.DefaultQuantity = GlobalUtilities.InvalidNumber;
                }

                this._defaultQuantityText = value;
            }
        }

        public string MinQtyForLowStockAlertText
        {
            get
            {
                if (this.MinQtyForLowStockAlert != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.MinQtyForLowStockAlert);
                else
                    return this._minQtyForLowStockAlertText;
            }
            set
            {
                if (value == this.MinQtyForLowStockAlert.ToString())
                    return;

                try
                {
                    this.MinQtyForLowStockAlert = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.MinQtyForLowStockAlert = GlobalUtilities.InvalidNumber;
                }

                this._minQtyForLowStockAlertText = value;
            }
        }

        /// <summary>
        /// The considerable lot with the latest lot date; of lots on the same date, the one
        /// added last.
        /// </summary>
        private Lot LatestLot
        {
            get
            {
                return this.Lots.Where(l => l.IsConsiderable)
                                .OrderByDescending(l => l.LotDate)
                                .ThenByDescending(l => l.LotId)
                                .FirstOrDefault();
            }
        }

        /// <summary>
        /// Checks whether ItemName is Valid or not.
        /// </summary>
        private string ValidateItemName()
        {
            if (this.ItemName.IsEmpty())
            {
                return StringResource.Error_Item_ItemName_Empty;
            }

            string errString = ValidateLength(StringResource.Name, this.ItemName.Length, MinItemNameLength, MaxItemNameLength);
            if (errString == null)
            {
                // The same characters as ItemFilter accepts: letters, digits and spaces.
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                if (this.ItemName.ContainsSymbol(symbols))
                {
                    return StringResource.Error_Item_ItemName_SymbolsPresent;
                }

                return null;
            }

            return errString;
        }

        /// <summary>
        /// Checks whether ShortCode is Valid or not.
        /// </summary>
        private string ValidateShortCode()
        {
            if (this.ShortCode.IsEmpty())
            {
                return StringResource.Error_Item_ShortCode_Empty;
            }

            string errString = ValidateLength(StringResource.ShortCode, this.ShortCode.Length, MinShortCodeLength, MaxShortCodeLength);
            if (errString == null)
            {
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                if (this.ShortCode.ContainsSymbol(symbols))
                {
                    return StringResource.Error_Item_ShortCode_SymbolsPresent;
                }

                return null;
            }

            return errString;
        }

        /// <summary>
        /// The name on bill is optional; when present it must fit VarChar(64).
        /// </summary>
        private string ValidateItemNameOnBill()
        {
            if (this.ItemNameOnBill.IsEmpty())
            {
                return null;
            }
            return ValidateLength(StringResource.ItemNameOnBill, this.ItemNameOnBill.Length, MinItemNameOnBillLength, MaxItemNameOnBillLength);
        }

        /// <summary>
        /// The manufacturer is optional; when present it must fit VarChar(64).
        /// </summary>
        private string ValidateManufacturer()
        {
            if (this.Manufacturer.IsEmpty())
            {
                return null;
            }
            return ValidateLength(StringResource.Manufacturer, this.Manufacturer.Length, MinManufacturerLength, MaxManufacturerLength);
        }

        /// <summary>
        /// The default quantity must be a number above 0.
        /// </summary>
        private string ValidateDefaultQuantity()
        {
            if (this.DefaultQuantity != GlobalUtilities.InvalidNumber)
            {
                if (this.DefaultQuantityText.IsNumeric(true, false))
                {
                    if (this.DefaultQuantity > 0)
                        return null;
                }
            }

            return StringResource.Error_Item_InvalidQuantity;
        }

        /// <summary>
        /// Checked only while the low stock alert is on; otherwise the quantity is reset to 0, so
        /// IsValid can change the item.
        /// </summary>
        private string ValidateMinQtyForLowStockAlert()
        {
            if (this.IsLowStockAlert == false)
            {
                this.MinQtyForLowStockAlert = 0;
                return null;
            }

            if (this.MinQtyForLowStockAlert != GlobalUtilities.InvalidNumber)
            {
                if (this.MinQtyForLowStockAlertText.IsNumeric(true, false))
                {
                    if (this.MinQtyForLowStockAlert >= 0)
                        return null;
                }
            }

            return StringResource.Error_Item_InvalidMinQtyForLowStockAlert;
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
                case "ItemName":
                    error = this.ValidateItemName();
                    break;

                case "ShortCode":
                    error = this.ValidateShortCode();
                    break;

                case "ItemNameOnBill":
                    error = this.ValidateItemNameOnBill();
                    break;

                case "Manufacturer":
                    error = this.ValidateManufacturer();
                    break;

                case "DefaultQuantity":
                    error = this.ValidateDefaultQuantity();
                    break;

                case "MinQtyForLowStockAlert":
                    error = this.ValidateMinQtyForLowStockAlert();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Sets the date stamps, and a default quantity of 1 for a new item.
        /// </summary>
        public void SetDefaultValues()
        {
            this.DefaultQuantity = 1;
            this.CreationDateTime = DateTime.Now;
            this.EditionDateTime = DateTime.Now;
        }

        /// <summary>
        /// Checks whether this Item is valid or not.
        /// </summary>
        /// <param name="errors">List in which error messages are to be added.</param>
        public override bool IsValid(ref List<string> errors)
        {
            // The list is cleared first, so it holds only this call's messages.
            errors.Clear();
            string errString = null;
            foreach (string propName in ValidatedProperties)
            {
                errString = GetValidationError(propName);
                if (errString != null)
                {
                    errors.Add(errString);
                }
            }

            if (errors.Count != 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Base Overrides
        /// <summary>
        /// Gets the String that represents this Item.
        /// </summary>
        /// <returns>The ItemName.</returns>
        public override string ToString()
        {
            return this.ItemName;
        }
        #endregion

        #region Interfaces Impl
        public int CompareTo(object obj)
        {
            Item item = obj as Item;

            if (item == null)
            {
                throw new ArgumentException("Object is not of type Item");
            }

            // Orders items by name using the current culture's string comparison.
            return this.ItemName.CompareTo(item.ItemName);
        }

        public bool Equals(Item other)
        {
            // Identity is ItemId alone. Two unsaved items both have 0 and compare equal.
            if (this.ItemId == other.ItemId)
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
