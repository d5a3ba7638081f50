/*
 * Vendor is a LINQ to SQL entity mapped to dbo.Vendors. Each column setter raises PropertyChanging
 * before it writes a field and PropertyChanged after, which lets a DataContext track edits. The
 * Firm parent reference and the Lots child set are kept in step from both sides through
 * EntityRef/EntitySet callbacks. Validation runs through GetValidationError, one property name at
 * a time, and IsValid collects the messages for all four validated properties. CloneFrom copies
 * scalar values only, and CompareTo and Equals order and match vendors by name and by id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Security.Cryptography;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class Vendor
    [Table(Name = "dbo.Vendors")]
    public class Vendor : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<Vendor>
    {

        #region Statics
        /// <summary>
        /// One shared instance, with an empty property name, serves every PropertyChanging raise,
        /// so setters allocate nothing for it; listeners learn only that the entity is about to
        /// change, not which property.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// Each maximum matches the VarChar size in the column's DbType: 128 for VendorName, 16 for
        /// VendorPhone, 512 for VendorAddress and 8 for ShortName.
        /// </summary>
        public const int MinVendorNameLength = 1;
        public const int MaxVendorNameLength = 128;
        public const int MinVendorPhoneLength = 0;
        public const int MaxVendorPhoneLength = 16;
        public const int MinVendorAddressLength = 0;
        public const int MaxVendorAddressLength = 512;
        public const int MinShortNameLength = 1;
        public const int MaxShortNameLength = 8;
        /// <summary>
        /// IsValid walks these names in this order, so error messages come out in this order. Each
        /// name must match a case label in GetValidationError, or that property is never validated.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "VendorName", "ShortName", "VendorPhone", "VendorAddress" };
        #endregion

        #region Fields
        private long _VendorId;
        private string _VendorName;
        private string _VendorAddress;
        private long _FirmId;
        private DateTime _CreationDateTime;
        private DateTime _EditionDateTime;
        private string _VendorPhone;
        private string _ShortName;

        /// <summary>
        /// Backing stores for the associations; they are created in the constructor and read by the
        /// Lots and Firm properties.
        /// </summary>
        private EntitySet<Lot> _Lots;
        private EntityRef<Firm> _Firm;
        #endregion

        #region Properties
        /// <summary>
        /// Vendor Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_VendorId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long VendorId
        {
            get { return _VendorId; }
            set
            {
                // Skipping equal values means an unchanged assignment raises no events and does
                // not mark the entity as modified. Every column setter below follows the same
                // pattern.
                if (_VendorId != value)
                {
                    this.SendPropertyChanging();
                    this._VendorId = value;
                    this.SendPropertyChanged("VendorId");
                }
            }
        }

        [Column(Storage = "_VendorName", DbType = "VarChar(128) NOT NULL", CanBeNull = false)]
        public string VendorName
        {
            get { return _VendorName; }
            set
            {
                if (_VendorName != value)
                {
                    this.SendPropertyChanging();
                    this._VendorName = value;
                    this.SendPropertyChanged("VendorName");
                }
            }
        }

        [Column(Storage = "_VendorAddress", DbType = "VarChar(512)")]
        public string VendorAddress
        {
            get { return _VendorAddress; }
            set
            {
                if (_VendorAddress != value)
                {
                    this.SendPropertyChanging();
                    this._VendorAddress = value;
                    this.SendPropertyChanged("VendorAddress");
                }
            }
        }

        [Column(Storage = "_FirmId", DbType = "BigInt NOT NULL")]
        public long FirmId
        {
            get { return _FirmId; }
            set
            {
                if (_FirmId != value)
                {
                    // Once the Firm reference has been loaded or assigned, the key can only change
                    // through the Firm setter, which writes _FirmId itself; setting FirmId
                    // directly to a different value then throws.
                    if (this._Firm.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._FirmId = value;
                    this.SendPropertyChanged("FirmId");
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

        [Column(Storage = "_VendorPhone", DbType = "VarChar(16)")]
        public string VendorPhone
        {
            get { return _VendorPhone; }
            set
            {
                if (_VendorPhone != value)
                {
                    this.SendPropertyChanging();
                    this._VendorPhone = value;
                    this.SendPropertyChanged("VendorPhone");
                }
            }
        }

        [Column(Storage = "_ShortName", DbType = "VarChar(8) NOT NULL", CanBeNull = false)]
        public string ShortName
        {
            get { return _ShortName; }
            set
            {
                if (_ShortName != value)
                {
                    this.SendPropertyChanging();
                    this._ShortName = value;
                    this.SendPropertyChanged("ShortName");
                }
            }
        }
        #endregion

        #region Associations Collection
        [Association(Name = "Vendor_Lot", Storage = "_Lots", ThisKey = "VendorId", OtherKey = "VendorId")]
        public EntitySet<Lot> Lots
        {
            get
            {
                return this._Lots;
            }
            set
            {
                // Assign replaces the set's contents, and the attach_Lots and detach_Lots
                // callbacks set or clear each Lot's Vendor.
                this._Lots.Assign(value);
            }
        }
        #endregion

        #region Associations Parent
        [Association(Name = "Firm_Vendor", Storage = "_Firm", ThisKey = "FirmId", OtherKey = "FirmId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Firm Firm
        {
            get
            {
                return this._Firm.Entity;
            }
            set
            {
                Firm previousValue = this._Firm.Entity;
                // The second condition lets even an unchanged value, such as null on a fresh
                // entity, go through once, so the reference becomes marked as assigned.
                if (((previousValue != value) || (this._Firm.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before the vendor is removed from the old
                        // firm's Vendors, so a call back into this setter during the removal finds
                        // no previous firm left to detach.
                        this._Firm.Entity = null;
                        previousValue.Vendors.Remove(this);
                    }
                    this._Firm.Entity = value;
                    if ((value != null))
                    {
                        value.Vendors.Add(this);
                        // The key is written to the field directly; going through the FirmId
                        // setter would throw, because the reference now counts as assigned.
                        this._FirmId = value.FirmId;
                    }
                    else
                    {
                        // Clearing the firm resets the key to 0.
                        this._FirmId = default(long);
                    }
                    this.SendPropertyChanged("Firm");
                }
            }
        }
        #endregion

        #region Construction
        public Vendor()
            : base()
        {
            // The callbacks keep each Lot's Vendor reference in step when lots are added to or
            // removed from this set.
            this._Lots = new EntitySet<Lot>(new Action<Lot>(this.attach_Lots), new Action<Lot>(this.detach_Lots));
            // A default EntityRef is neither loaded nor assigned, so FirmId can be set freely
            // until a Firm is assigned or loaded.
            this._Firm = default(EntityRef<Firm>);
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

        /// <summary>
        /// Sets the child's back reference when a Lot enters Lots.
        /// </summary>
        private void attach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.Vendor = this;
        }

        /// <summary>
        /// Clears the child's back reference when a Lot leaves Lots.
        /// </summary>
        private void detach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.Vendor = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the values of the given Vendor onto this instance.
        /// </summary>
        /// <param name="srcVendor">Vendor to be copied.</param>
        public void CloneFrom(ref Vendor srcVendor)
        {
            // Each value goes through its setter, so every changed value raises notifications, and
            // the FirmId line throws if this instance already has its Firm loaded or assigned and
            // the ids differ. Lots and the Firm reference are not copied, and a null source throws
            // NullReferenceException.
            this.VendorId = srcVendor.VendorId;
            this.VendorName = srcVendor.VendorName;
            this.VendorPhone = srcVendor.VendorPhone;
            this.FirmId = srcVendor.FirmId;
            this.VendorAddress = srcVendor.VendorAddress;
            this.CreationDateTime = srcVendor.CreationDateTime;
            this.EditionDateTime = srcVendor.EditionDateTime;
            this.ShortName = srcVendor.ShortName;
        }

        /// <summary>
        /// Check whether the Vendor is of Type Default Vendor.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // Ordinal comparison against the resource string; a null VendorName throws
                // NullReferenceException here.
                if (this.VendorName.Equals(StringResource.DefaultVendorName))
                {
                    return true;
                }

                return false;
            }
            // The assigned value is ignored: any assignment, even false, sets VendorName to the
            // default vendor name.
            set { this.VendorName = StringResource.DefaultVendorName; }
        }

        /// <summary>
        /// Checks whether VendorName is Valid or not.
        /// </summary>
        private string ValidateVendorName()
        {
            // Empty is reported with its own message before any length check. Since the minimum is
            // 1, the length check that follows in practice rejects only names longer than 128, for
            // example a 130-character name.
            if (this.VendorName.IsEmpty())
            {
                return StringResource.Error_Vendor_VendorName_Empty;
            }

            string errString = ValidateLength(StringResource.Name, this.VendorName.Length, MinVendorNameLength, MaxVendorNameLength);
            if (errString == null)
            {
                // The list is rebuilt on every call; if ContainsSymbol finds any of these
                // characters in the name, the symbols error is returned.
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                symbols.Add(GlobalUtilities.Hyphan);
                symbols.Add(GlobalUtilities.BackSlash);
                symbols.Add(GlobalUtilities.ForwardSlash);
                symbols.Add(GlobalUtilities.OpeningRoundBrace);
                symbols.Add(GlobalUtilities.ClosingRoundBrace);
                symbols.Add(GlobalUtilities.OpeningSquareBrace);
                symbols.Add(GlobalUtilities.ClosingSquareBrace);
                symbols.Add(GlobalUtilities.OpeningCurlyBrace);
                symbols.Add(GlobalUtilities.ClosingCurlyBrace);
                symbols.Add(GlobalUtilities.Ambsand);
                symbols.Add(GlobalUtilities.Underscore);
                symbols.Add(GlobalUtilities.FullStop);
                symbols.Add(GlobalUtilities.Colon);
                symbols.Add(GlobalUtilities.AtTheRate);
                if (this.VendorName.ContainsSymbol(symbols))
                {
                    return StringResource.Error_Vendor_VendorName_SymbolsPresent;
                }

                return null;
            }

            return errString;
        }

        /// <summary>
        /// Checks whether VendorAddress is Valid or not.
        /// </summary>
        private string ValidateVendorAddress()
        {
            // The address is optional: an empty value passes, and otherwise only a length of up to
            // 512 is checked.
            if (this.VendorAddress.IsEmpty())
            {
                return null;
            }
            return ValidateLength(StringResource.Address, this.VendorAddress.Length, MinVendorAddressLength, MaxVendorAddressLength);
        }

        /// <summary>
        /// Checks whether VendorPhone is Valid or not.
        /// </summary>
        private string ValidateVendorPhone()
        {
            // The phone is optional. A 17-character value fails the length check and returns that
            // error before the numeric check runs; a value of 16 characters or fewer passes only
            // if IsPhoneNumeric accepts it.
            if (this.VendorPhone.IsEmpty())
            {
                return null;
            }
            string errString = ValidateLength(StringResource.Phone, this.VendorPhone.Length, MinVendorPhoneLength, MaxVendorPhoneLength);
            if (errString == null)
            {
                if (this.VendorPhone.IsPhoneNumeric())
                {
                    return null;
                }
                else
                {
                    return StringResource.Error_Vendor_InvalidPhoneNumber;
                }

            }

            return errString;
        }
        
        /// <summary>
        /// Checks whether ShortName is Valid or not.
        /// </summary>
        private string ValidateShortName()
        {
            // ShortName is required and may be 1 to 8 characters long; its length error uses the
            // same Name label as VendorName.
            if (this.ShortName.IsEmpty())
            {
                return StringResource.Error_Vendor_ShortName_Empty;
            }
            string errString = ValidateLength(StringResource.Name, this.ShortName.Length, MinShortNameLength, MaxShortNameLength);
            if (errString == null)
            {
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Hyphan);
                // Only the hyphen is checked, so a value such as "AB-12" returns the symbols
                // error, while other punctuation passes this check.
                if (this.ShortName.ContainsSymbol(symbols))
                {
                    return StringResource.Error_Vendor_ShortName_SymbolsPresent;
                }

                return null;
            }

            return errString;
        }
        #endregion

        #region ModelBase Overrides

        /// <summary>
        /// Returns null, meaning valid, for any property name not in ValidatedProperties; otherwise
        /// it dispatches to that property's validator, which returns null or one message.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            switch (propertyName)
            {
                case "VendorName":
                    error = this.ValidateVendorName();
                    break;

                case "VendorAddress":
                    error = this.ValidateVendorAddress();
                    break;

                case "VendorPhone":
                    error = this.ValidateVendorPhone();
                    break;

                case "ShortName":
                    error = this.ValidateShortName();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Sets Default Date values in CreationDate & EditionData.
        /// </summary>
        public void SetDefaultValues()
        {
            // DateTime.Now is read twice, so the two local timestamps can differ slightly.
            this.CreationDateTime = DateTime.Now;
            this.EditionDateTime = DateTime.Now;
        }

        /// <summary>
        /// Checks whether this Vendor is valid or not.
        /// </summary>
        /// <param name="errors">List in which error messages are to be added.</param>
        public override bool IsValid(ref List<string> errors)
        {
            // The caller's list is cleared first, and all four properties are checked rather than
            // stopping at the first failure, so two bad fields yield two messages.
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
        /// Gets the String that represents this Vendor.
        /// </summary>
        /// <returns>The VendorName.</returns>
        public override string ToString()
        {
            // Returns VendorName as it is, which is null if the name was never set.
            return this.VendorName;
        }
        #endregion

        #region Interfaces Impl
        /// <summary>
        /// Orders vendors by VendorName using culture-sensitive string comparison. A null or
        /// non-Vendor argument throws ArgumentException, and a null name on this instance throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Vendor vendor = obj as Vendor;

            if (vendor == null)
            {
                throw new ArgumentException("Object is not of type Vendor");
            }

            return this.VendorName.CompareTo(vendor.VendorName);
        }

        /// <summary>
        /// Identity is the VendorId alone, so two unsaved vendors, both still at id 0, count as
        /// equal; a null argument throws NullReferenceException.
        /// </summary>
        public bool Equals(Vendor other)
        {
            if (this.VendorId == other.VendorId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Transaction

        public void OnDispose()
        {
        }
        #endregion
    }
    #endregion
}
