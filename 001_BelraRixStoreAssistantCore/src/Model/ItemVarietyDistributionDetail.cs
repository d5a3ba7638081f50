/*
 * Maps one row of the ItemVarietyDistributionDetails table through LINQ to SQL attributes,
 * recording how much of a lot was ordered for one combination of variety value ids. Column setters
 * raise change notifications so a DataContext can track edits. The Lot and BillItemDetails
 * associations keep both ends of each link in step. Quantity sold is summed from the linked bill
 * items, and stock is derived from it. Text properties let a UI bind raw input, and
 * GetValidationError and IsValid turn the current state into error messages.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Linq;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using System.Data.Linq.Mapping;

namespace BelraRix.StoreAssistant.Core.Model
{
    [Table(Name = "dbo.ItemVarietyDistributionDetails")]
    public partial class ItemVarietyDistributionDetail : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<ItemVarietyDistributionDetail>
    {
        /// <summary>
        /// One shared instance with an empty property name is passed for every PropertyChanging
        /// event, so listeners learn only that some property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// Only these names are checked by GetValidationError, and IsValid checks them in this
        /// order, so VarietyDistribution errors come before QuantityOrdered errors.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] {"VarietyDistribution", "QuantityOrdered"};
        
        private long _ItemVarietyDistributionDetailId;

        private long _LotId;

        private string _VarietyDistribution;

        private double _QuantityOrdered;

        private bool _IsVoid;

        private EntitySet<BillItemDetail> _BillItemDetails;

        private EntityRef<Lot> _Lot;

        public ItemVarietyDistributionDetail()
        {
            // The attach and detach callbacks run when a BillItemDetail is added to or removed
            // from this set, and set that item's back-reference to this object or to null.
            this._BillItemDetails = new EntitySet<BillItemDetail>(new Action<BillItemDetail>(this.attach_BillItemDetails), new Action<BillItemDetail>(this.detach_BillItemDetails));
            this._Lot = default(EntityRef<Lot>);
            OnCreated();
        }

        /// <summary>
        /// The key is an identity column: the database assigns it, and AutoSync.OnInsert reads it
        /// back into this property after the insert.
        /// </summary>
        [Column(Storage = "_ItemVarietyDistributionDetailId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long ItemVarietyDistributionDetailId
        {
            get
            {
                return this._ItemVarietyDistributionDetailId;
            }
            set
            {
                if ((this._ItemVarietyDistributionDetailId != value))
                {
                    this.OnItemVarietyDistributionDetailIdChanging(value);
                    this.SendPropertyChanging();
                    this._ItemVarietyDistributionDetailId = value;
                    this.SendPropertyChanged("ItemVarietyDistributionDetailId");
                    this.OnItemVarietyDistributionDetailIdChanged();
                }
            }
        }

        [Column(Storage = "_LotId", DbType = "BigInt NOT NULL")]
        public long LotId
        {
            get
            {
                return this._LotId;
            }
            set
            {
                if ((this._LotId != value))
                {
                    // Once the Lot reference has been loaded or assigned, the key can no longer be
                    // changed on its own; reassign Lot, which updates _LotId itself.
                    if (this._Lot.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.OnLotIdChanging(value);
                    this.SendPropertyChanging();
                    this._LotId = value;
                    this.SendPropertyChanged("LotId");
                    this.OnLotIdChanged();
                }
            }
        }

        [Column(Storage = "_VarietyDistribution", DbType = "VarChar(MAX)")]
        public string VarietyDistribution
        {
            get
            {
                return this._VarietyDistribution;
            }
            set
            {
                if ((this._VarietyDistribution != value))
                {
                    this.OnVarietyDistributionChanging(value);
                    this.SendPropertyChanging();
                    this._VarietyDistribution = value;
                    this.SendPropertyChanged("VarietyDistribution");
                    this.OnVarietyDistributionChanged();
                }
            }
        }

        [Column(Storage = "_QuantityOrdered", DbType = "Float NOT NULL")]
        public double QuantityOrdered
        {
            get
            {
                return this._QuantityOrdered;
            }
            set
            {
                if ((this._QuantityOrdered != value))
                {
                    this.OnQuantityOrderedChanging(value);
                    this.SendPropertyChanging();
                    this._QuantityOrdered = value;
                    this.SendPropertyChanged("QuantityOrdered");
                    this.OnQuantityOrderedChanged();
                }
            }
        }

        [Column(Storage = "_IsVoid", DbType = "Bit NOT NULL")]
        public bool IsVoid
        {
            get
            {
                return this._IsVoid;
            }
            set
            {
                if ((this._IsVoid != value))
                {
                    this.OnIsVoidChanging(value);
                    this.SendPropertyChanging();
                    this._IsVoid = value;
                    this.SendPropertyChanged("IsVoid");
                    this.OnIsVoidChanged();
                }
            }
        }

        [Association(Name="ItemVarietyDistributionDetail_BillItemDetail", Storage="_BillItemDetails", ThisKey="ItemVarietyDistributionDetailId", OtherKey="ItemVarietyDistributionDetailId")]
        public EntitySet<BillItemDetail> BillItemDetails
        {
            get
            {
                return this._BillItemDetails;
            }
            set
            {
                this._BillItemDetails.Assign(value);
            }
        }

        /// <summary>
        /// Because of DeleteOnNull, setting Lot to null marks this row for deletion on submit
        /// instead of leaving it without a lot.
        /// </summary>
        [Association(Name="Lot_ItemVarietyDistributionDetail", Storage="_Lot", ThisKey="LotId", OtherKey="LotId", IsForeignKey=true, DeleteOnNull = true, DeleteRule="CASCADE")]
        public Lot Lot
        {
            get
            {
                return this._Lot.Entity;
            }
            set
            {
                Lot previousValue = this._Lot.Entity;
                if (((previousValue != value) 
                            || (this._Lot.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The entity is cleared before Remove, so when the old lot's detach logic
                        // sets this.Lot to null, the setter finds no previous value and does not
                        // recurse.
                        this._Lot.Entity = null;
                        previousValue.ItemVarietyDistributionDetails.Remove(this);
                    }
                    this._Lot.Entity = value;
                    if ((value != null))
                    {
                        value.ItemVarietyDistributionDetails.Add(this);
                        // The backing field is written directly because the LotId setter would
                        // throw now that the reference holds a value. A null lot leaves the key at
                        // 0.
                        this._LotId = value.LotId;
                    }
                    else
                    {
                        this._LotId = default(long);
                    }
                    this.SendPropertyChanged("Lot");
                }
            }
        }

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

        /// <summary>
        /// Runs when an item is added to BillItemDetails, making that item point back to this
        /// detail.
        /// </summary>
        private void attach_BillItemDetails(BillItemDetail entity)
        {
            this.SendPropertyChanging();
            entity.ItemVarietyDistributionDetail = this;
        }

        private void detach_BillItemDetails(BillItemDetail entity)
        {
            this.SendPropertyChanging();
            entity.ItemVarietyDistributionDetail = null;
        }

        /// <summary>
        /// Copies the scalar values through the public setters, so each change raises
        /// notifications. The Lot and BillItemDetails associations are not copied, and the LotId
        /// setter throws if this object already holds a loaded or assigned Lot with a different id.
        /// </summary>
        public void CloneFrom(ref ItemVarietyDistributionDetail srcItemVarietyDistributionDetail)
        {
            ItemVarietyDistributionDetailId = srcItemVarietyDistributionDetail.ItemVarietyDistributionDetailId;
            LotId = srcItemVarietyDistributionDetail.LotId;
            VarietyDistribution = srcItemVarietyDistributionDetail.VarietyDistribution;
            IsVoid = srcItemVarietyDistributionDetail.IsVoid;
            QuantityOrdered = srcItemVarietyDistributionDetail.QuantityOrdered;
            QuantitySold = srcItemVarietyDistributionDetail.QuantitySold;
        }
        
        /// <summary>
        /// True only when VarietyDistribution is null. An empty string is not default, so the
        /// VarietyValueCombination setter given null still makes the row non-default.
        /// </summary>
        public bool IsDefault
        {
            get
            {                
                bool result = false;
                if (this.VarietyDistribution == null)
                {
                    result = true;
                }
                return result;
            }
            set
            {
                // Assigning marks the row as default by clearing the stored distribution to null.
                this.VarietyDistribution = null;
            }
        }

        /// <summary>
        /// True when the owning lot holds exactly one distribution detail. Lot must be set before
        /// this is read.
        /// </summary>
        public bool ShouldConsiderDefaultOnly
        {
            get            
            {
                if (this.Lot.ItemVarietyDistributionDetails.Count == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Each read parses a new list from the stored text, so changes to the returned list are
        /// not stored. Assign a whole list to persist it.
        /// </summary>
        public List<long> VarietyValueCombination
        {
            get
            {
                List<long> varietiesList = new List<long>();

                varietiesList.FromStroableText(VarietyDistribution);                
                return varietiesList;
            }
            set
            {
                if (value != null)
                {
                    this.VarietyDistribution = value.ToStroableText();
                }
                else
                {
                    this.VarietyDistribution = "";
                }
            }
        }

        string _quantityOrderedText = "";
        /// <summary>
        /// The getter shows the number with two decimals while it is valid. When the quantity is
        /// InvalidNumber, it shows the raw text that failed to parse, so the user sees what they
        /// typed.
        /// </summary>
        public string QuantityOrderedText 
        {
            get
            {
                if (this.QuantityOrdered != GlobalUtilities.InvalidNumber)
                {
                    return this.QuantityOrdered.ToString("F2");
                }
                else
                {
                    return _quantityOrderedText;
                }
            }
            set
            {
                // The comparison uses the default number format, so typing "5" when the quantity
                // is already 5 changes nothing. "5.00", the getter's own format, does not match
                // and is parsed again.
                if (value == this.QuantityOrdered.ToString())
                {
                    return;
                }
                try
                {
                    // Any text that does not parse, such as "abc", sets the quantity to
                    // InvalidNumber. The raw text is still stored, which lets
                    // ValidateQuantityOrdered report it and the getter show it.
                    this.QuantityOrdered = Convert.ToDouble(value).Round();
                }
                catch (Exception) { this.QuantityOrdered = GlobalUtilities.InvalidNumber; }
                _quantityOrderedText = value;
            }
        }

        string _quantityInStockText = "";
        /// <summary>
        /// Unlike the other text properties, the setter never changes a quantity. It only keeps the
        /// raw text, which the getter returns when QuantityInStock equals InvalidNumber.
        /// </summary>
        public string QuantityInStockText 
        {
            get
            {
                if (this.QuantityInStock != GlobalUtilities.InvalidNumber)
                {
                    return this.QuantityInStock.ToString();
                }
                else
                {
                    return _quantityInStockText;
                }
            }
            set
            {
                if (value == this.QuantityInStock.ToString())
                {
                    return;
                }
                _quantityInStockText = value;
            }
        }
        
        string _quantitySoldText = "";
        public string QuantitySoldText 
        { 
            get
            {
                if (this.QuantitySold != GlobalUtilities.InvalidNumber)
                {
                    return this.QuantitySold.ToString();
                }
                else
                {
                    return _quantitySoldText;
                }
            }
            set
            {
                if (value == this.QuantitySold.ToString())
                {
                    return;
                }

                try
                {
                    // The parsed value goes to the QuantitySold setter, while the getter always
                    // recomputes from the bill items.
                    this.QuantitySold = Convert.ToDouble(value).Round();
                }
                catch (Exception) { this.QuantitySold = GlobalUtilities.InvalidNumber; }
                _quantitySoldText = value;
            }        
        }
        double _quantitySold = 0.0;

        /// <summary>
        /// Derived each time, for example 10 ordered minus 2 sold gives 8 in stock.
        /// </summary>
        public double QuantityInStock
        {
            get
            {
                return QuantityOrdered - QuantitySold;
            }
        }

        /// <summary>
        /// Sums Quantity over linked bill items with a positive BillItemDetailId. For example,
        /// items with id 5 and quantity 2 and with id 0 and quantity 3 give 2, because the second
        /// item is skipped.
        /// </summary>
        public double QuantitySold
        {
            get
            {                
                double quantitySold = 0.0;
                foreach (BillItemDetail billItemDetail in this.BillItemDetails)
                {
                    if (billItemDetail.BillItemDetailId > 0)
                    {
                        quantitySold += billItemDetail.Quantity;
                    }
                }
                return quantitySold;                
            }
            set
            {                
                this._quantitySold = value;
            }
        }

        /// <summary>
        /// Returns null when valid, otherwise a resource message.
        /// </summary>
        string ValidateVarietyDistribution()
        {
            string result = null;
            List<long> list = this.VarietyValueCombination;
            if (list.Count > 0)
            {
                bool isDupilcateValueFound = false;
                // Each pair is compared once. The break leaves only the inner loop, but the flag
                // stays set, so a list like 3, 7, 3 is reported as invalid.
                for (int i = 0; i < list.Count; i++)
                {
                    for (int j = i + 1; j < list.Count; j++)
                    {
                        if (list[i] == list[j])
                        {
                            isDupilcateValueFound = true;
                            break;
                        }
                    }
                }

                if (isDupilcateValueFound)
                {
                    return StringResource.Error_ItemVarietyDetails_Invalid;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // An empty list is valid only for a default row, one whose VarietyDistribution is
                // null. A non-null text that parses to no ids is reported as not specified.
                if (this.IsDefault == false)
                {
                    result = StringResource.Error_ItemVarietyDetails_NotSppecified;
                }
                return result;
            }
        }

        string ValidateQuantityOrdered()
        {
            // Text that failed to parse has already set InvalidNumber, so that case is caught
            // before the text check.
            if (QuantityOrdered == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_ItemVarietyDetails_InvalidQuantityOrdered;
            }       

            if (QuantityOrderedText.IsNumeric(true, false))
            {
                // Zero and negative quantities are rejected even when the text is numeric.
                if (QuantityOrdered > 0)
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_ItemVarietyDetails_InvalidQuantityOrdered;
                }
            }
            else
            {
                return StringResource.Error_ItemVarietyDetails_InvalidQuantityOrdered;
            }
        }
        
        string ValidateQuantityInStock()
        {
            if (QuantityInStock == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_ItemVarietyDetails_InvalidQuantityInStock;
            }       

            if (QuantityInStockText.IsNumeric(true, false))
            {
                if (QuantityInStock > 0)
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_ItemVarietyDetails_InvalidQuantityInStock;
                }
            }
            else
            {
                return StringResource.Error_ItemVarietyDetails_InvalidQuantityInStock;
            }
        }

        /// <summary>
        /// Names outside ValidatedProperties return null at once, before the switch is reached.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
	        }
            string result = null;

            switch (propertyName)
            {
                case "VarietyDistribution":
                    result = this.ValidateVarietyDistribution();
                    break;

                case "QuantityOrdered":
                    result = this.ValidateQuantityOrdered();
                    break;
                case "QuantityInStock":
                    result = this.ValidateQuantityInStock();
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// The caller must pass a non-null list. It is cleared first, then filled with one message
        /// for each failing property, and the result is true only when no message was added.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            String error = null;

            foreach (string propertyName in ValidatedProperties)
            {
                error = GetValidationError(propertyName);
                if (error != null)
                {
                    errors.Add(error);
                }
            }

            if (errors.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Two details are equal when they share LotId and their variety id lists have the same
        /// length and every id of this list appears in the other. Order does not matter, so ids 1,
        /// 2 match 2, 1. Two empty lists on the same lot are equal.
        /// </summary>
        public bool Equals(ItemVarietyDistributionDetail other)
        {
            bool result = false;
            if (this.LotId == other.LotId)
            {
                List<long> thisVarietyDistribution = this.VarietyValueCombination;
                List<long> otherVarietyDistribution = other.VarietyValueCombination;
                if (thisVarietyDistribution.Count == otherVarietyDistribution.Count)
                {
                    if (thisVarietyDistribution.Count == 0 && otherVarietyDistribution.Count== 0)
                    {
                        result = true;                        
                    }
                    else
                    {
                        foreach (long varietyValueId in thisVarietyDistribution)
                        {
                            if (otherVarietyDistribution.Contains(varietyValueId))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public void OnDispose()
        {            
            
        }

        #region Extensibility Method Definitions
        /// <summary>
        /// These partial hooks are called by the setters above. In C#, calls to a partial method
        /// with no implementing part are dropped.
        /// </summary>
        partial void OnCreated();
        partial void OnItemVarietyDistributionDetailIdChanging(long value);
        partial void OnItemVarietyDistributionDetailIdChanged();
        partial void OnLotIdChanging(long value);
        partial void OnLotIdChanged();
        partial void OnVarietyDistributionChanging(string value);
        partial void OnVarietyDistributionChanged();
        partial void OnQuantityOrderedChanging(double value);
        partial void OnQuantityOrderedChanged();
        partial void OnIsVoidChanging(bool value);
        partial void OnIsVoidChanged();
        #endregion

    }
}
