/*
 * Defines the LINQ to SQL entity for a row of dbo.Firms, holding the firm's names, address,
 * currency symbol, financial-year start day and month, timestamps and two one-character BSI
 * values. Each mapped property setter raises PropertyChanging before writing and PropertyChanged
 * after, so a DataContext can track edits and bound views can refresh. Five EntitySet associations
 * (vendors, categories, financial years, staff, taxes) link child rows by FirmId, and their
 * attach/detach callbacks keep each child's Firm reference in step with the set it sits in.
 * Validation runs per logical field through GetValidationError, and IsValid gathers every message
 * at once. Lookup properties find the default child records and the current, previous and next
 * financial years.
 */
using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.BLL;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{

    [Table(Name="dbo.Firms")]
    public class Firm: ModelBase, System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged, IComparable, IEquatable<Firm>
    {
        #region Constants

        /// <summary>
        /// Each maximum equals the VarChar size of its column below (128, 16, 256, 3), so a value
        /// that passes validation also fits the database column.
        /// </summary>
        public const int MinFirmNameLength = 1;
        public const int MaxFirmNameLength = 128;
        public const int MinShortNameLength = 1;
        public const int MaxShortNameLength = 16;
        public const int MinFirmAddressLength = 0;
        public const int MaxFirmAddressLength = 256;
        /// <summary>
        /// A currency symbol must be two or three characters: a one-character symbol fails
        /// validation, and so does a four-character one.
        /// </summary>
        public const int MinCurrencySymbolLength = 2;
        public const int MaxCurrencySymbolLength = 3;

        #endregion // Constants

        #region Private Fields

        /// <summary>
        /// Filled by the database identity on insert; an entity that has not been saved yet still
        /// holds the default 0.
        /// </summary>
        private long _FirmId;
        
        private string _FirmName;
        
        private string _ShortName;
        
        private string _FirmAddress;
        
        private System.DateTime _CreationDateTime;
        
        private System.DateTime _EditionDateTime;
        
        /// <summary>
        /// Day and month are stored as separate integers and are checked together by
        /// ValidateFYStartDayMonth, not one at a time.
        /// </summary>
        private int _FYStartDay;
        
        private int _FYStartMonth;
        
        private string _CurrencySymbol;
        
        private string _BSIRegular;
        
        private string _BSIHidden;
        
        /// <summary>
        /// Child collections for the one-to-many associations, built in the constructor with
        /// callbacks that fix up the back-reference on each child.
        /// </summary>
        private EntitySet<Vendor> _Vendors;
        
        private EntitySet<Category> _Categories;
        
        private EntitySet<FYInfo> _FYInfos;
        
        private EntitySet<Staff> _Staffs;
        
        private EntitySet<Tax> _Taxes;

        #endregion // Private Fields

        /// <summary>
        /// Each EntitySet gets an attach and a detach callback, so adding a child to a set points
        /// its Firm at this instance and removing it clears that reference, with no extra calls by
        /// the caller.
        /// </summary>
        public Firm()
        {
            this._Vendors = new EntitySet<Vendor>(new Action<Vendor>(this.attach_Vendors), new Action<Vendor>(this.detach_Vendors));
            this._Categories = new EntitySet<Category>(new Action<Category>(this.attach_Categories), new Action<Category>(this.detach_Categories));
            this._FYInfos = new EntitySet<FYInfo>(new Action<FYInfo>(this.attach_FYInfos), new Action<FYInfo>(this.detach_FYInfos));
            this._Staffs = new EntitySet<Staff>(new Action<Staff>(this.attach_Staffs), new Action<Staff>(this.detach_Staffs));
            this._Taxes = new EntitySet<Tax>(new Action<Tax>(this.attach_Taxes), new Action<Tax>(this.detach_Taxes));
        }

        #region Object Properties

        /// <summary>
        /// IsDbGenerated with AutoSync.OnInsert makes LINQ to SQL read the generated identity back
        /// into this property once the insert is submitted.
        /// </summary>
        [Column(Storage="_FirmId", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public long FirmId
        {
            get
            {
                return this._FirmId;
            }
            set
            {
                // An assignment of an equal value returns at once, so it raises no notifications
                // and the change tracker never marks the entity dirty.
                if ((this._FirmId != value))
                {
                    this.SendPropertyChanging();
                    this._FirmId = value;
                    this.SendPropertyChanged("FirmId");
                }
            }
        }
        
        [Column(Storage="_FirmName", DbType="VarChar(128) NOT NULL", CanBeNull=false)]
        public string FirmName
        {
            get
            {
                return this._FirmName;
            }
            set
            {
                if ((this._FirmName != value))
                {
                    this.SendPropertyChanging();
                    this._FirmName = value;
                    this.SendPropertyChanged("FirmName");
                }
            }
        }
        
        [Column(Storage="_ShortName", DbType="VarChar(16) NOT NULL", CanBeNull=false)]
        public string ShortName
        {
            get
            {
                return this._ShortName;
            }
            set
            {
                if ((this._ShortName != value))
                {
                    this.SendPropertyChanging();
                    this._ShortName = value;
                    this.SendPropertyChanged("ShortName");
                }
            }
        }
        
        [Column(Storage="_FirmAddress", DbType="VarChar(256)")]
        public string FirmAddress
        {
            get
            {
                return this._FirmAddress;
            }
            set
            {
                if ((this._FirmAddress != value))
                {
                    this.SendPropertyChanging();
                    this._FirmAddress = value;
                    this.SendPropertyChanged("FirmAddress");
                }
            }
        }
        
        /// <summary>
        /// Stored as NOT NULL, so this needs a real value before insert; SetDefaultValues supplies
        /// it for new firms.
        /// </summary>
        [Column(Storage="_CreationDateTime", DbType="DateTime NOT NULL")]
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
        
        [Column(Storage="_EditionDateTime", DbType="DateTime NOT NULL")]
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
        
        [Column(Storage="_FYStartDay", DbType="Int NOT NULL")]
        public int FYStartDay
        {
            get
            {
                return this._FYStartDay;
            }
            set
            {
                if ((this._FYStartDay != value))
                {
                    this.SendPropertyChanging();
                    this._FYStartDay = value;
                    this.SendPropertyChanged("FYStartDay");
                }
            }
        }
        
        [Column(Storage="_FYStartMonth", DbType="Int NOT NULL")]
        public int FYStartMonth
        {
            get
            {
                return this._FYStartMonth;
            }
            set
            {
                if ((this._FYStartMonth != value))
                {
                    this.SendPropertyChanging();
                    this._FYStartMonth = value;
                    this.SendPropertyChanged("FYStartMonth");
                }
            }
        }
        
        [Column(Storage="_CurrencySymbol", DbType="VarChar(3) NOT NULL", CanBeNull=false)]
        public string CurrencySymbol
        {
            get
            {
                return this._CurrencySymbol;
            }
            set
            {
                if ((this._CurrencySymbol != value))
                {
                    this.SendPropertyChanging();
                    this._CurrencySymbol = value;
                    this.SendPropertyChanged("CurrencySymbol");
                }
            }
        }
        
        /// <summary>
        /// The column holds exactly one character. ValidateBSI requires this value and BSIHidden to
        /// be present and different.
        /// </summary>
        [Column(Storage="_BSIRegular", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
        public string BSIRegular
        {
            get
            {
                return this._BSIRegular;
            }
            set
            {
                if ((this._BSIRegular != value))
                {
                    this.SendPropertyChanging();
                    this._BSIRegular = value;
                    this.SendPropertyChanged("BSIRegular");
                }
            }
        }
        
        [Column(Storage="_BSIHidden", DbType="VarChar(1) NOT NULL", CanBeNull=false)]
        public string BSIHidden
        {
            get
            {
                return this._BSIHidden;
            }
            set
            {
                if ((this._BSIHidden != value))
                {
                    this.SendPropertyChanging();
                    this._BSIHidden = value;
                    this.SendPropertyChanged("BSIHidden");
                }
            }
        }
        
        /// <summary>
        /// ThisKey and OtherKey both name FirmId: a Vendor belongs to this firm when its FirmId
        /// equals this one.
        /// </summary>
        [Association(Name="Firm_Vendor", Storage="_Vendors", ThisKey="FirmId", OtherKey="FirmId")]
        public EntitySet<Vendor> Vendors
        {
            get
            {
                return this._Vendors;
            }
            set
            {
                // Assign replaces what the set holds with the given entities rather than swapping
                // the EntitySet instance, so the attach/detach callbacks from the constructor stay
                // in place.
                this._Vendors.Assign(value);
            }
        }
        
        [Association(Name="Firm_Category", Storage="_Categories", ThisKey="FirmId", OtherKey="FirmId")]
        public EntitySet<Category> Categories
        {
            get
            {
                return this._Categories;
            }
            set
            {
                this._Categories.Assign(value);
            }
        }
        
        [Association(Name="Firm_FYInfo", Storage="_FYInfos", ThisKey="FirmId", OtherKey="FirmId")]
        public EntitySet<FYInfo> FYInfos
        {
            get
            {
                return this._FYInfos;
            }
            set
            {
                this._FYInfos.Assign(value);
            }
        }
        
        [Association(Name="Firm_Staff", Storage="_Staffs", ThisKey="FirmId", OtherKey="FirmId")]
        public EntitySet<Staff> Staffs
        {
            get
            {
                return this._Staffs;
            }
            set
            {
                this._Staffs.Assign(value);
            }
        }

        [Association(Name = "Firm_Tax", Storage = "_Taxes", ThisKey = "FirmId", OtherKey = "FirmId")]
        public EntitySet<Tax> Taxes
        {
            get
            {
                return this._Taxes;
            }
            set
            {
                this._Taxes.Assign(value);
            }
        }
        #endregion // Object Properties

        #region Events
        
        /// <summary>
        /// Both events are the INotifyPropertyChanging/INotifyPropertyChanged contracts that the
        /// LINQ to SQL change tracker and data binding subscribe to.
        /// </summary>
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region INotifyPropertyChanging & INotifyPropertyChanged

        /// <summary>
        /// A single shared, read-only args instance with an empty property name serves every
        /// change-before notification, so no allocation happens per setter call; listeners cannot
        /// tell from it which property is about to change.
        /// </summary>
        private static System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new System.ComponentModel.PropertyChangingEventArgs(String.Empty);
        
        /// <summary>
        /// Raised before a field is overwritten, which lets a DataContext take a copy of the
        /// original values first; raising it after the write would lose them.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// Unlike the changing event, this passes the real property name so bound controls can
        /// refresh only that field.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region Attach & Detach Methods For EntitySets

        /// <summary>
        /// Called by the EntitySet when a vendor is added; it reports that this firm is changing,
        /// then sets the vendor's side of the link.
        /// </summary>
        private void attach_Vendors(Vendor entity)
        {
            this.SendPropertyChanging();
            entity.Firm = this;
        }

        /// <summary>
        /// Called when a vendor is removed from the set; clearing entity.Firm cuts the link from
        /// the child side too.
        /// </summary>
        private void detach_Vendors(Vendor entity)
        {
            this.SendPropertyChanging();
            entity.Firm = null;
        }

        private void attach_Categories(Category entity)
        {
            this.SendPropertyChanging();
            entity.Firm = this;
        }

        private void detach_Categories(Category entity)
        {
            this.SendPropertyChanging();
            entity.Firm = null;
        }

        private void attach_FYInfos(FYInfo entity)
        {
            this.SendPropertyChanging();
            entity.Firm = this;
        }

        private void detach_FYInfos(FYInfo entity)
        {
            this.SendPropertyChanging();
            entity.Firm = null;
        }

        private void attach_Staffs(Staff entity)
        {
            this.SendPropertyChanging();
            entity.Firm = this;
        }

        private void detach_Staffs(Staff entity)
        {
            this.SendPropertyChanging();
            entity.Firm = null;
        }

        private void attach_Taxes(Tax entity)
        {
            this.SendPropertyChanging();
            entity.Firm = this;
        }

        private void detach_Taxes(Tax entity)
        {
            this.SendPropertyChanging();
            entity.Firm = null;
        }

        #endregion

        /// <summary>
        /// Copies only the scalar column values from srcFirm, FirmId included; the five child sets
        /// are left as they are. Each assignment goes through the property setters, so change
        /// notifications fire for each field that differs.
        /// </summary>
        public void CloneFrom(ref Firm srcFirm)
        {
            this.BSIHidden = srcFirm.BSIHidden;
            this.BSIRegular = srcFirm.BSIRegular;
            this.CreationDateTime = srcFirm.CreationDateTime;
            this.CurrencySymbol = srcFirm.CurrencySymbol;
            this.EditionDateTime = srcFirm.EditionDateTime;
            this.FirmAddress = srcFirm.FirmAddress;
            this.FirmId = srcFirm.FirmId;
            this.FirmName = srcFirm.FirmName;
            this.ShortName = srcFirm.ShortName;
            this.FYStartDay = srcFirm.FYStartDay;
            this.FYStartMonth = srcFirm.FYStartMonth;
            // The text setter turns the month name back into a number through
            // GlobalUtilities.GetMonthNumber and writes FYStartMonth again through its setter.
            this.FYStartMonthText = srcFirm.FYStartMonthText;
        }

        #endregion

        /// <summary>
        /// Not mapped to a column, so LINQ to SQL ignores it; it is a text view of FYStartMonth for
        /// display and binding.
        /// </summary>
        public string FYStartMonthText
        {
            get
            {
                return GlobalUtilities.GetMonthText(this.FYStartMonth);
            }
            set
            {
                this.FYStartMonth = GlobalUtilities.GetMonthNumber(value);
            }
        }

        // returns the previous fy info.
        public FYInfo PreviousFYInfo
        {
            get
            {
                try
                {
                    // Looks for the year whose start year is one less than the current one: with a
                    // current start year of N it wants exactly one year starting at N - 1. Single
                    // throws when none or several match, and a null CurrentFYInfo throws inside
                    // the lambda; the catch turns each of these into null.
                    return this.FYInfos.Where(fy => fy.FYStartYear == this.CurrentFYInfo.FYStartYear - 1).Single();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        // Default staff named StringResource.DefaultStaffName.
        public Staff DefaultStaff
        {
            get
            {
                try
                {
                    // Matching is by exact name against the resource string. Enumerating Staffs
                    // may load the set from the database first. No match, or more than one staff
                    // with that name, makes Single throw, and the property returns null.
                    return this.Staffs.Where(s => s.StaffName == StringResource.DefaultStaffName).Single();                    
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        // Default vendor named StringResource.DefaultVendorName.
        public Vendor DefaultVendor
        {
            get 
            {
                try
                {
                    return this.Vendors.Where(s => s.VendorName == StringResource.DefaultVendorName).Single();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        // Default category named StringResource.DefaultCategoryName.
        public Category DefaultCategory
        {
            get 
            {
                try
                {
                    return this.Categories.Where(s => s.CategoryName == StringResource.DefaultCategoryName) .Single();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        // Default tax named StringResource.DefaultTaxName.
        public Tax DefaultTax
        {
            get
            {
                try
                {
                    return this.Taxes.Where(s => s.TaxName == StringResource.DefaultTaxName).Single();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Mirror of PreviousFYInfo: with a current start year of N it returns the single year
        /// starting at N + 1, or null when there is none, when there are several, or when no
        /// current year is set.
        /// </summary>
        public FYInfo NextFYInfo
        {
            get
            {
                try
                {
                    return this.FYInfos.Where(fy => fy.FYStartYear == this.CurrentFYInfo.FYStartYear + 1).Single();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The current year is the one flagged IsDefault. Unlike the other lookups it does not use
        /// Single: when several years carry the flag, the first in set order wins, and none gives
        /// null.
        /// </summary>
        public FYInfo CurrentFYInfo
        {
            get
            {
                try
                {
                    IList<FYInfo> fys = this.FYInfos.Where(fy => fy.IsDefault).ToList();
                    if (fys.Count > 0)
                        return fys[0];
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        #region Validation
        /// <summary>
        /// The last two entries are not real properties: "FYStartDayMonth" checks FYStartDay and
        /// FYStartMonth together, and "BSI" checks both BSI fields, so each pair yields at most one
        /// message.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[] { "FirmName", "ShortName", "FirmAddress", "FYStartDayMonth", "CurrencySymbol", "BSI"};

        /// <summary>
        /// The checks run in order: empty first, then length against 1..128, then forbidden
        /// characters. Only the first failure is reported.
        /// </summary>
        string ValidateFirmName()
        {
            if (this.FirmName.IsEmpty())
                return StringResource.Error_Firm_FirmName_Empty;
            // ValidateLength comes from ModelBase; a null result is taken to mean the length is
            // within range.
            string reason = ValidateLength(StringResource.Name, this.FirmName.Length, MinFirmNameLength, MaxFirmNameLength);
            if (reason == null)
            {
                // The name is refused if it contains any of the fifteen GlobalUtilities characters
                // added below.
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
                if (this.FirmName.ContainsSymbol(symbols))
                    return StringResource.Error_Firm_FirmName_SymbolsPresent;
                return null;
            }
            else
                return reason;
        }

        /// <summary>
        /// Same three-step check as ValidateFirmName, with a 1..16 length range and its own error
        /// messages.
        /// </summary>
        string ValidateShortName()
        {
            if (this.ShortName.IsEmpty())
                return StringResource.Error_Firm_ShortName_Empty;
            string reason = ValidateLength(StringResource.ShortName, this.ShortName.Length, MinShortNameLength, MaxShortNameLength);
            if (reason == null)
            {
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
                if (this.ShortName.ContainsSymbol(symbols))
                    return StringResource.Error_Firm_ShortName_SymbolsPresent;
                return null;
            }
            else
                return reason;
        }

        /// <summary>
        /// The address is optional: an empty one passes, and otherwise only its length is checked
        /// against 0..256.
        /// </summary>
        string ValidateFirmAddress()
        {
            if (this.FirmAddress.IsEmpty())
                return null;
            return ValidateLength(StringResource.Address, FirmAddress.Length, MinFirmAddressLength, MaxFirmAddressLength);
        }

        /// <summary>
        /// A value of zero or below counts as not given. Both given goes to
        /// GlobalUtilities.IsValidDayMonth, which takes the month first. For one missing value: day
        /// 0 with month 3 reports a missing day, and day 5 with month 0 reports a missing month.
        /// </summary>
        string ValidateFYStartDayMonth()
        {
            if (this.FYStartDay > 0 && this.FYStartMonth > 0)
            {
                if (GlobalUtilities.IsValidDayMonth(this.FYStartMonth, this.FYStartDay))
                    return null;
                else
                    return StringResource.Error_Firm_InvalidFYDayMonthCombination;
            }
            else if (this.FYStartDay <=0 && this.FYStartMonth <= 0)
                return StringResource.Error_Firm_NoFYStartDayAndMonthSpecified;
            else if (this.FYStartDay <= 0)
                return StringResource.Error_Firm_NoFYStartDaySpecified;
            // Reached only when the day is positive and the month is not.
            return StringResource.Error_Firm_NoFYStartMonthSpecified;
        }

        /// <summary>
        /// The symbol is required and must be two or three characters long; no check is made on
        /// which characters it holds.
        /// </summary>
        string ValidateCurrencySymbol()
        {
            if (this.CurrencySymbol.IsEmpty())
                return StringResource.Error_Firm_CurrencySymbol_Empty;
            string reason = ValidateLength(StringResource.CurrencySymbol, this.CurrencySymbol.Length, MinCurrencySymbolLength, MaxCurrencySymbolLength);
            if (reason == null)
                return null;
            return reason;
        }

        string ValidateBSI()
        {
            // bsi is valid if both are non empty and regular is not same as hidden
            if (!string.IsNullOrEmpty(this.BSIRegular) && !string.IsNullOrEmpty(this.BSIHidden))
            {
                // Null or empty counts as missing for these fields. The two values must still
                // differ, and string.Equals compares them ordinally and case-sensitively.
                if (this.BSIRegular.Equals(this.BSIHidden))
                    return StringResource.Error_Firm_BSI_SameRegularAndHidden;
                return null;
            }
            else if (string.IsNullOrEmpty(this.BSIRegular) && string.IsNullOrEmpty(this.BSIHidden))
                return StringResource.Error_Firm_BSI_RegularAndHiddenEmpty;
            else if (string.IsNullOrEmpty(this.BSIRegular))
                return StringResource.Error_Firm_BSI_RegularEmpty;
            // Reached only when BSIRegular is present and BSIHidden is missing, since every other
            // combination returned above.
            return StringResource.Error_Firm_BSI_HiddenEmpty;
        }

        /// <summary>
        /// Overrides the ModelBase hook that maps a validated name to its message; null means the
        /// value is valid.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            // Names not in ValidatedProperties return null at once, so a binding that asks about
            // an unvalidated property such as FirmId always sees no error.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;
            string error = null;

            switch (propertyName)
            {
                case "FirmName": error = this.ValidateFirmName(); break;
                case "ShortName": error = this.ValidateShortName(); break;
                case "FirmAddress": error = this.ValidateFirmAddress(); break;
                case "FYStartDayMonth": error = this.ValidateFYStartDayMonth(); break;
                case "CurrencySymbol": error = this.ValidateCurrencySymbol(); break;
                case "BSI": error = this.ValidateBSI(); break;
                default: break;
            }
            return error;
        }

        #endregion //Validation

        /// <summary>
        /// Stamps both times from separate DateTime.Now reads (local time), so the two may differ
        /// by a few ticks. Both columns are NOT NULL, so a new firm needs this or explicit values
        /// before it is saved.
        /// </summary>
        public void SetDefaultValues()
        {
            this.CreationDateTime = System.DateTime.Now;
            this.EditionDateTime = System.DateTime.Now;
        }

        /// <summary>
        /// Runs every entry of ValidatedProperties rather than stopping at the first failure, so
        /// the caller gets all messages in list order. The list passed in is cleared first, so it
        /// must not be null, and any messages already in it are lost.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string error = null;
            foreach (String property in ValidatedProperties)
            {
                error = this.GetValidationError(property);
                if (error != null)
                    errors.Add(error);
            }
            if (errors.Count > 0)
                return false;
            return true;
        }

        public override string ToString()
        {
            return this.FirmName;
        }

        #region IComparable Members

        /// <summary>
        /// Orders firms by FirmName using string.CompareTo, which is culture-sensitive. A null
        /// argument or one of another type throws ArgumentException rather than sorting first.
        /// </summary>
        public int CompareTo(object obj)
        {
            Firm f = obj as Firm;
            if (f == null)
                throw new ArgumentException("Object is not Firm");
            return this.FirmName.CompareTo(f.FirmName);
        }

        #endregion

        #region IEquatable<Firm> Methods

        // two firms are equal if they are same.
        public bool Equals(Firm other)
        {
            // Identity rests only on FirmId, so two instances loaded separately for the same row
            // are equal. Two new, unsaved firms both hold 0 and so also compare equal.
            if (FirmId == other.FirmId)
                //others are automatically same because FirmId is Identity
                return true;
            return false;
        }

        #endregion IEquatable<Firm> Methods

        public void OnDispose()
        {
        }

	}
}
