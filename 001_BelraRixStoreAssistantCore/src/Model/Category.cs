/*
 * Maps one row of the dbo.Categories table to a LINQ to SQL entity and adds display and validation
 * helpers on top of the mapped columns. Each column setter raises PropertyChanging before the
 * field is written and PropertyChanged after, so a tracking DataContext can record the original
 * value. Foreign-key id setters refuse a new value once the matching entity reference is loaded or
 * assigned, because the association setters then own that key and copy it across themselves. The
 * association setters keep both ends of each relationship paired, and the EntitySet attach and
 * detach callbacks set or clear the child's back reference. IsValid walks the listed property
 * names through GetValidationError and collects every message returned.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.ComponentModel;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    [Table(Name = "dbo.Categories")]
    public class Category : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<Category>
    {
        /// <summary>
        /// One args object with an empty property name is shared by all instances, so
        /// SendPropertyChanging allocates nothing per change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        /// <summary>
        /// IsValid checks these names in this order, and GetValidationError returns null for any
        /// name missing here, so a new validator needs its property name added to this array as
        /// well as a case in the switch.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[]
        {
            "CategoryName",
            "ParentCategoryId",
            "TaxId"
        };

        /// <summary>
        /// Bounds passed to ValidateLength for CategoryName; the upper bound matches the
        /// VarChar(64) column.
        /// </summary>
        public const int 
        MinCategoryNameLength = 1,
        MaxCategoryNameLength = 64;

        public const int MinTaxRateTextLength = 1;
        public const int MaxTaxRateTextLength = 4;

        private long _CategoryId;

        private string _CategoryName;

        private bool _IsTaxable;

        private double _TaxRate;

        private long _FirmId;

        private System.DateTime _CreationDateTime;

        private System.DateTime _EditionDateTime;

        private System.Nullable<long> _ParentCategoryId;

        private System.Nullable<long> _TaxId;

        /// <summary>
        /// Keeps the raw text last written to TaxRateText, so it can be shown back when parsing
        /// failed and TaxRate holds the invalid marker.
        /// </summary>
        private string _taxRateText = "";

        /// <summary>
        /// Children whose ParentCategoryId equals this CategoryId; the reverse side of Category1.
        /// </summary>
        private EntitySet<Category> _Categories;

        /// <summary>
        /// Category3 and Category2 are the two ends of a one-to-one association of the table with
        /// itself on CategoryId; Category2 is the foreign-key end.
        /// </summary>
        private EntityRef<Category> _Category3;

        private EntitySet<Item> _Items;

        private EntitySet<VarietyFeature> _VarietyFeatures;

        /// <summary>
        /// Parent reference behind ParentCategoryId.
        /// </summary>
        private EntityRef<Category> _Category1;

        private EntityRef<Category> _Category2;

        private EntityRef<Firm> _Firm;

        private EntityRef<Tax> _Tax;

        private IList<Category> _children = new List<Category>();

        public Category()
        {
            // The callbacks make adding or removing through the collection also set or clear the
            // child's back reference. The EntityRef fields start empty, so
            // HasLoadedOrAssignedValue stays false until one is loaded or assigned.
            this._Categories = new EntitySet<Category>(new Action<Category>(this.attach_Categories), new Action<Category>(this.detach_Categories));
            this._Category3 = default(EntityRef<Category>);
            this._Items = new EntitySet<Item>(new Action<Item>(this.attach_Items), new Action<Item>(this.detach_Items));
            this._VarietyFeatures = new EntitySet<VarietyFeature>(new Action<VarietyFeature>(this.attach_VarietyFeatures), new Action<VarietyFeature>(this.detach_VarietyFeatures));
            this._Category1 = default(EntityRef<Category>);
            this._Category2 = default(EntityRef<Category>);
            this._Firm = default(EntityRef<Firm>);
            this._Tax = default(EntityRef<Tax>);
        }

        /// <summary>
        /// The database generates this key, and AutoSync.OnInsert copies the generated value back
        /// after an insert.
        /// </summary>
        [Column(Storage = "_CategoryId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long CategoryId
        {
            get
            {
                return this._CategoryId;
            }
            set
            {
                if ((this._CategoryId != value))
                {
                    // Once Category2 is loaded or assigned, the key is written by that reference's
                    // setter, so a direct write here throws.
                    if (this._Category2.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._CategoryId = value;
                    this.SendPropertyChanged("CategoryId");
                }
            }
        }

        [Column(Storage = "_CategoryName", DbType = "VarChar(64) NOT NULL", CanBeNull = false)]
        public string CategoryName
        {
            get
            {
                return this._CategoryName;
            }
            set
            {
                if ((this._CategoryName != value))
                {
                    // The changing event must fire before the field is written so a tracker can
                    // capture the old value; every setter keeps this order.
                    this.SendPropertyChanging();
                    this._CategoryName = value;
                    this.SendPropertyChanged("CategoryName");
                }
            }
        }

        [Column(Storage = "_IsTaxable", DbType = "Bit NOT NULL")]
        public bool IsTaxable
        {
            get
            {
                return this._IsTaxable;
            }
            set
            {
                if ((this._IsTaxable != value))
                {
                    this.SendPropertyChanging();
                    this._IsTaxable = value;
                    this.SendPropertyChanged("IsTaxable");
                }
            }
        }

        [Column(Storage = "_TaxRate", DbType = "Float NOT NULL")]
        public double TaxRate
        {
            get
            {
                return this._TaxRate;
            }
            set
            {
                if ((this._TaxRate != value))
                {
                    this.SendPropertyChanging();
                    this._TaxRate = value;
                    this.SendPropertyChanged("TaxRate");
                }
            }
        }

        [Column(Storage = "_FirmId", DbType = "BigInt NOT NULL")]
        public long FirmId
        {
            get
            {
                return this._FirmId;
            }
            set
            {
                if ((this._FirmId != value))
                {
                    // The key belongs to the Firm reference once that reference is loaded or
                    // assigned, and the Firm setter writes _FirmId itself.
                    if (this._Firm.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._FirmId = value;
                    this.SendPropertyChanged("FirmId");
                }
            }
        }

        [Column(Storage = "_CreationDateTime", DbType = "DateTime NOT NULL")]
        public System.DateTime CreationDateTime
        {
            get
            {
                return this._CreationDateTime;
            }
            set
            {
                if ((this._CreationDateTime != value))
                {
                    this.SendPropertyChanging();
                    this._CreationDateTime = value;
                    this.SendPropertyChanged("CreationDateTime");
                }
            }
        }

        [Column(Storage = "_EditionDateTime", DbType = "DateTime NOT NULL")]
        public System.DateTime EditionDateTime
        {
            get
            {
                return this._EditionDateTime;
            }
            set
            {
                if ((this._EditionDateTime != value))
                {
                    this.SendPropertyChanging();
                    this._EditionDateTime = value;
                    this.SendPropertyChanged("EditionDateTime");
                }
            }
        }

        [Column(Storage = "_ParentCategoryId", DbType = "BigInt")]
        public System.Nullable<long> ParentCategoryId
        {
            get
            {
                return this._ParentCategoryId;
            }
            set
            {
                if ((this._ParentCategoryId != value))
                {
                    // Same guard for the parent: when Category1 has been loaded or assigned, only
                    // the Category1 setter may change this key.
                    if (this._Category1.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._ParentCategoryId = value;
                    this.SendPropertyChanged("ParentCategoryId");
                }
            }
        }

        [Column(Storage = "_TaxId", DbType = "BigInt")]
        public System.Nullable<long> TaxId
        {
            get
            {
                return this._TaxId;
            }
            set
            {
                if ((this._TaxId != value))
                {
                    // TaxId is likewise owned by the Tax reference once that reference is loaded
                    // or assigned.
                    if (this._Tax.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._TaxId = value;
                    this.SendPropertyChanged("TaxId");
                }
            }
        }

        [Association(Name = "Category_Category", Storage = "_Categories", ThisKey = "CategoryId", OtherKey = "ParentCategoryId")]
        public EntitySet<Category> Categories
        {
            get
            {
                return this._Categories;
            }
            set
            {
                // Assign replaces the set's contents, which fires detach_Categories for removed
                // children and attach_Categories for added ones, so each child's parent reference
                // follows.
                this._Categories.Assign(value);
            }
        }

        [Association(Name = "Category_Category1", Storage = "_Category3", ThisKey = "CategoryId", OtherKey = "CategoryId", IsUnique = true, IsForeignKey = false)]
        public Category Category3
        {
            get
            {
                return this._Category3.Entity;
            }
            set
            {
                Category previousValue = this._Category3.Entity;
                // The second test lets the first assignment through even when the value is null,
                // so the reference becomes marked as assigned.
                if (((previousValue != value)
                            || (this._Category3.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Category3.Entity = null;
                        previousValue.Category2 = null;
                    }
                    // With a partner of CategoryId 7, value.Category2 = this calls back into this
                    // setter with the same value. Because _Category3 already holds it and is
                    // marked assigned, the condition is false and the recursion stops.
                    this._Category3.Entity = value;
                    if ((value != null))
                    {
                        value.Category2 = this;
                    }
                    this.SendPropertyChanged("Category3");
                }
            }
        }

        [Association(Name = "Category_Item", Storage = "_Items", ThisKey = "CategoryId", OtherKey = "CategoryId")]
        public EntitySet<Item> Items
        {
            get
            {
                return this._Items;
            }
            set
            {
                this._Items.Assign(value);
            }
        }

        [Association(Name = "Category_VarietyFeature", Storage = "_VarietyFeatures", ThisKey = "CategoryId", OtherKey = "CategoryId")]
        public EntitySet<VarietyFeature> VarietyFeatures
        {
            get
            {
                return this._VarietyFeatures;
            }
            set
            {
                this._VarietyFeatures.Assign(value);
            }
        }

        [Association(Name = "Category_Category", Storage = "_Category1", ThisKey = "ParentCategoryId", OtherKey = "CategoryId", IsForeignKey = true)]
        public Category Category1
        {
            get
            {
                return this._Category1.Entity;
            }
            set
            {
                Category previousValue = this._Category1.Entity;
                if (((previousValue != value)
                            || (this._Category1.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The field is cleared before Remove. When detach_Categories sets
                        // Category1 back to null, it then finds no previous value and the assigned
                        // flag set, so it does nothing.
                        this._Category1.Entity = null;
                        previousValue.Categories.Remove(this);
                    }
                    this._Category1.Entity = value;
                    if ((value != null))
                    {
                        // Add fires attach_Categories on the new parent, which assigns Category1 =
                        // value again; the guard above turns that into a no-op. For a parent with
                        // CategoryId 7, ParentCategoryId ends as 7.
                        value.Categories.Add(this);
                        this._ParentCategoryId = value.CategoryId;
                    }
                    else
                    {
                        // A null parent clears the key to null, making this a top-level category.
                        this._ParentCategoryId = default(Nullable<long>);
                    }
                    this.SendPropertyChanged("Category1");
                }
            }
        }

        [Association(Name = "Category_Category1", Storage = "_Category2", ThisKey = "CategoryId", OtherKey = "CategoryId", IsForeignKey = true)]
        public Category Category2
        {
            get
            {
                return this._Category2.Entity;
            }
            set
            {
                Category previousValue = this._Category2.Entity;
                if (((previousValue != value)
                            || (this._Category2.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Category2.Entity = null;
                        previousValue.Category3 = null;
                    }
                    this._Category2.Entity = value;
                    if ((value != null))
                    {
                        value.Category3 = this;
                        // The partner's CategoryId is copied into this entity's own key field
                        // directly, which skips the CategoryId setter's guard; a null partner
                        // resets the key to 0.
                        this._CategoryId = value.CategoryId;
                    }
                    else
                    {
                        this._CategoryId = default(long);
                    }
                    this.SendPropertyChanged("Category2");
                }
            }
        }

        /// <summary>
        /// DeleteOnNull means that setting this reference to null and submitting deletes the
        /// category rather than saving a row with no firm. The database deletes categories in
        /// cascade with their firm.
        /// </summary>
        [Association(Name = "Firm_Category", Storage = "_Firm", ThisKey = "FirmId", OtherKey = "FirmId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Firm Firm
        {
            get
            {
                return this._Firm.Entity;
            }
            set
            {
                Firm previousValue = this._Firm.Entity;
                if (((previousValue != value)
                            || (this._Firm.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Firm.Entity = null;
                        // As with the other references, this side is cleared first so the old
                        // firm's collection removal does not unlink the entity again.
                        previousValue.Categories.Remove(this);
                    }
                    this._Firm.Entity = value;
                    if ((value != null))
                    {
                        value.Categories.Add(this);
                        this._FirmId = value.FirmId;
                    }
                    else
                    {
                        this._FirmId = default(long);
                    }
                    this.SendPropertyChanged("Firm");
                }
            }
        }

        [Association(Name = "Tax_Category", Storage = "_Tax", ThisKey = "TaxId", OtherKey = "TaxId", IsForeignKey = true)]
        public Tax Tax
        {
            get
            {
                return this._Tax.Entity;
            }
            set
            {
                Tax previousValue = this._Tax.Entity;
                if (((previousValue != value)
                            || (this._Tax.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Tax.Entity = null;
                        previousValue.Categories.Remove(this);
                    }
                    this._Tax.Entity = value;
                    if ((value != null))
                    {
                        value.Categories.Add(this);
                        this._TaxId = value.TaxId;
                    }
                    else
                    {
                        // TaxId is nullable, so clearing the tax leaves a category with no tax
                        // rather than a zero key.
                        this._TaxId = default(Nullable<long>);
                    }
                    this.SendPropertyChanged("Tax");
                }
            }
        }
        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Fired before any mapped field or association changes, and also from the collection
        /// callbacks, so the parent is marked changing when its child set changes.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        #endregion INotifyPropertyChanging Members

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters call this only after they have seen a different value, so writes of the same
        /// value notify nobody.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Run by the Categories EntitySet when a child is added: this parent is marked changing
        /// and the child's Category1 is pointed here, which also sets the child's ParentCategoryId.
        /// </summary>
        private void attach_Categories(Category entity)
        {
            this.SendPropertyChanging();
            entity.Category1 = this;
        }

        /// <summary>
        /// Removing a child clears its Category1, which in turn sets its ParentCategoryId to null.
        /// </summary>
        private void detach_Categories(Category entity)
        {
            this.SendPropertyChanging();
            entity.Category1 = null;
        }

        /// <summary>
        /// Adding an item to Items points that item's Category reference at this category.
        /// </summary>
        private void attach_Items(Item entity)
        {
            this.SendPropertyChanging();
            entity.Category = this;
        }

        /// <summary>
        /// Removing an item from Items sets its Category reference to null.
        /// </summary>
        private void detach_Items(Item entity)
        {
            this.SendPropertyChanging();
            entity.Category = null;
        }

        /// <summary>
        /// Same pattern for variety features added to VarietyFeatures.
        /// </summary>
        private void attach_VarietyFeatures(VarietyFeature entity)
        {
            this.SendPropertyChanging();
            entity.Category = this;
        }

        /// <summary>
        /// Removing a variety feature from VarietyFeatures sets its Category reference to null.
        /// </summary>
        private void detach_VarietyFeatures(VarietyFeature entity)
        {
            this.SendPropertyChanging();
            entity.Category = null;
        }

        /// <summary>
        /// Copies only the column values, through the public setters, so change events fire. A key
        /// setter throws ForeignKeyReferenceAlreadyHasValueException if the value differs and this
        /// instance already has the matching reference loaded or assigned. Associations and child
        /// sets are not copied, and the ref parameter is only read.
        /// </summary>
        public void CloneFrom(ref Category srcCategory)
        {
            CategoryId = srcCategory.CategoryId;
            CategoryName = srcCategory.CategoryName;
            IsTaxable = srcCategory.IsTaxable;
            TaxRate = srcCategory.TaxRate;
            FirmId = srcCategory.FirmId;
            CreationDateTime = srcCategory.CreationDateTime;
            EditionDateTime = srcCategory.EditionDateTime;
            ParentCategoryId = srcCategory.ParentCategoryId;
            TaxId = srcCategory.TaxId;
        }

        /// <summary>
        /// Exposes the tracked Categories set itself, so adding to this list goes through
        /// attach_Categories like any other change.
        /// </summary>
        public IList<Category> Children
        {
            get
            {
                return Categories;
            }
        }

        public string TaxStatus
        {
            get
            {
                // A taxable category shows the resource text; a non-taxable one shows an empty
                // string.
                if (IsTaxable == true)
                    return StringResource.TaxStatus;
                else
                    return "";

            }
        }

        public string TaxName
        {
            get
            {
                // Reading Tax may load the reference; when there is none, the default tax name
                // from the resources is shown.
                if (Tax != null)
                    return Tax.TaxName;
                else
                    return StringResource.DefaultTaxName;
            }
        }

        public string TaxRateText
        {
            get
            {
                // While TaxRate holds a real number, the text is produced from it with
                // culture-dependent ToString. Only after a failed parse, when TaxRate equals
                // GlobalUtilities.InvalidNumber, is the raw input returned.
                if (TaxRate != GlobalUtilities.InvalidNumber)
                {
                    return TaxRate.ToString();
                }
                else
                {
                    return _taxRateText;
                }
            }
            set
            {
                // Writing the text TaxRate already formats to does nothing, so rebinding the same
                // value fires no change events.
                if (value == TaxRate.ToString()) {
                    return; 
                }
                try
                {
                    // Text "12.5" is parsed and passed through the Round extension. A null value
                    // converts to 0 instead of failing, while "abc" or an empty string throws and
                    // lands in the catch.
                    TaxRate = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    // Any parse failure stores the invalid marker, and ValidateTaxRate and the
                    // getter test for that marker.
                    TaxRate = GlobalUtilities.InvalidNumber;
                }
                // The raw text is kept in both cases, so the getter can show "abc" back while
                // TaxRate holds the marker.
                _taxRateText = value;

            }
        }

        public bool IsDefault
        {
            get
            {
                // The comparison is exact, so it is case-sensitive, against the resource default
                // name.
                if (CategoryName.Equals(StringResource.DefaultCategoryName) == true)
                    return true;
                else
                    return false;
            }
            set
            {
                // The assigned value is ignored: setting IsDefault to true or to false renames the
                // category to the default name.
                CategoryName = StringResource.DefaultCategoryName;
            }
        }

        public IList<long> ChildrenCategoryIds
        {
            get
            {
                // Builds a pre-order list of all descendant ids, with each child's id followed by
                // its own descendants. Children A(2) with child C(5), and B(3), give [2, 5, 3].
                IList<long> childrenIds = new List<long>();
                foreach (Category child in Children)
                {
                    childrenIds.Add(child.CategoryId);
                    foreach (long id in child.ChildrenCategoryIds)
                        childrenIds.Add(id);
                }
                return childrenIds;
            }
        }

        #region Validation

        //It checks if the selected tax is appropriate
        private string ValidateTaxId()
        {
            // Having no tax is allowed; a tax id is rejected only when it is zero or negative.
            if (TaxId == null) return null;
            if (TaxId <= 0) return StringResource.Error_Category_TaxNotSpecified;
            return null;
        }

        private string ValidateCategoryName()
        {
            // Emptiness is checked first, then the length from 1 to 64, and the symbol check runs
            // only after the length passes, so at most one message is returned.
            if (CategoryName.IsEmpty() == true)
            {
                return StringResource.Error_Category_CategoryName_Empty;
            }

            string lengthError = ValidateLength(StringResource.Name, CategoryName.Length, MinCategoryNameLength, MaxCategoryNameLength);

            if (lengthError == null)
            {
                // The list is passed to ContainsSymbol, and a true result yields the
                // symbols-present error.
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                symbols.Add(GlobalUtilities.BackSlash);
                symbols.Add(GlobalUtilities.ForwardSlash);
                symbols.Add(GlobalUtilities.Hyphan);
                symbols.Add(GlobalUtilities.FullStop);
                symbols.Add(GlobalUtilities.AtTheRate);
                symbols.Add(GlobalUtilities.OpeningRoundBrace);
                symbols.Add(GlobalUtilities.ClosingRoundBrace);
                symbols.Add(GlobalUtilities.FullStop);
                symbols.Add(GlobalUtilities.Colon);

                if (CategoryName.ContainsSymbol(symbols) == true)
                    return StringResource.Error_Category_CategoryName_SymbolsPresent;

                return null;
            }
            else
            {
                return lengthError;
            }

        }

        private string ValidateTaxRate()
        {
            // For a taxable category, the rate must have parsed, its text must pass
            // IsNumeric(true, false), and the value must be above zero. Text "0" parses but fails
            // the positive test.
            if (this.IsTaxable == true)
            {
                if (TaxRate == GlobalUtilities.InvalidNumber)
                {
                    return StringResource.Error_Category_InvalidTaxRate;
                }
                if (TaxRateText.IsNumeric(true, false) == true)
                {
                    if (TaxRate > 0)
                        return null;
                    else
                        return StringResource.Error_Category_InvalidTaxRate;
                }
                return StringResource.Error_Category_InvalidTaxRate;
            }
            else
            {
                // A non-taxable category has its rate forced to 0 here, so running this validator
                // can change the entity and raise change events.
                TaxRate = 0;
            }
            return null;
        }

        private string ValidateParentCategoryId()
        {
            // A category naming itself as parent is rejected; a null ParentCategoryId compares
            // unequal and passes.
            if (CategoryId == this.ParentCategoryId)
            {
                return StringResource.Error_Category_SameParentCategory;
            }
            return null;

        }
        #endregion

        #region Errors
        protected override string GetValidationError(string propertyName)
        {
            // Names outside ValidatedProperties yield no error, without any validator running.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }
            string error = null;
            // Each case returns the first message its validator finds, or null when the property
            // is acceptable.
            switch (propertyName)
            {
                case "CategoryName": { error = ValidateCategoryName(); break; }
                case "ParentCategoryId": { error = ValidateParentCategoryId(); break; }
                case "TaxId": { error = ValidateTaxId(); break; }
            }

            return error;
        }

        public void SetDefaultValues()
        {
            // The two timestamps come from separate DateTime.Now calls in local time, so they can
            // differ slightly.
            CreationDateTime = DateTime.Now;
            EditionDateTime = DateTime.Now;
        }

        public override bool IsValid(ref List<string> errors)
        {
            // The caller's list is cleared first, so it ends up holding only this run's messages,
            // in ValidatedProperties order.
            errors.Clear();
            string error = null;
            foreach (string validatedProperty in ValidatedProperties)
            {
                error = GetValidationError(validatedProperty);
                if (error != null) errors.Add(error);
            }

            // The category is valid only when no validator returned a message.
            if (errors.Count != 0)
                return false;
            return true;
        }

        #endregion

        #region Overrides

        public override String ToString()
        {
            // Anything that displays the object as text shows the category name.
            return CategoryName;
        }

        #endregion

        #region IComparable and IEquatable

        public int CompareTo(object obj)
        {

            // A null argument or one that is not a Category throws ArgumentException.
            Category temp = obj as Category;
            if (temp == null)
            {
                throw new ArgumentException("Object is not of type Category");
            }
            // Ordering uses culture-sensitive string comparison of the names, so sorting a list of
            // categories sorts it by name.
            return this.CategoryName.CompareTo(temp.CategoryName);
        }

        public bool Equals(Category other)
        {
            // Identity is CategoryId alone, so two unsaved categories both still at 0 compare
            // equal.
            if (this.CategoryId == other.CategoryId) return true;
            else return false;

        }
        #endregion

        public void OnDispose()
        {
        }
    }
}
