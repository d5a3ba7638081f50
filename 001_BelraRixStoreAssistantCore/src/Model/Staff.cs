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
    #region Class Staff
    /// <summary>
    /// Staff row in dbo.Staffs, owned by a Firm. A staff member makes Bills and has one
    /// IncentiveRate per financial year.
    /// </summary>
    [Table(Name = "dbo.Staffs")]
    public class Staff : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<Staff>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        public const int MinStaffNameLength = 1;
        public const int MaxStaffNameLength = 128;
        public const int MinStaffPhoneLength = 0;
        public const int MaxStaffPhoneLength = 16;
        public const int MinApplicableStaffCode = 1;
        /// <summary>
        /// This list drives both GetValidationError and IsValid, in this order.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "StaffCode", "StaffName", "StaffPhone" };
        #endregion

        #region Fields
        private long _StaffId;
        private int _StaffCode;
        private string _StaffName;
        private string _StaffPhone;
        private long _FirmId;
        private DateTime _CreationDateTime;
        private DateTime _EditionDateTime;

        /// <summary>
        /// The last raw text entered, shown while StaffCode holds the invalid sentinel.
        /// </summary>
        private string _staffCodeText = "";

        private EntitySet<Bill> _Bills;
        private EntitySet<IncentiveRate> _IncentiveRates;
        private EntityRef<Firm> _Firm;
        #endregion

        #region Properties
        /// <summary>
        /// Staff Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_StaffId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long StaffId
        {
            get { return _StaffId; }
            set
            {
                if (_StaffId != value)
                {
                    this.SendPropertyChanging();
                    this._StaffId = value;
                    this.SendPropertyChanged("StaffId");
                }
            }
        }

        /// <summary>
        /// The code the staff member is chosen by on a bill. The default staff has code 0.
        /// </summary>
        [Column(Storage = "_StaffCode", DbType = "Int NOT NULL")]
        public int StaffCode
        {
            get { return _StaffCode; }
            set
            {
                if (_StaffCode != value)
                {
                    this.SendPropertyChanging();
                    this._StaffCode = value;
                    this.SendPropertyChanged("StaffCode");
                }
            }
        }

        [Column(Storage = "_StaffName", DbType = "VarChar(128) NOT NULL", CanBeNull = false)]
        public string StaffName
        {
            get { return _StaffName; }
            set
            {
                if (_StaffName != value)
                {
                    this.SendPropertyChanging();
                    this._StaffName = value;
                    this.SendPropertyChanged("StaffName");
                }
            }
        }

        [Column(Storage = "_StaffPhone", DbType = "VarChar(16)")]
        public string StaffPhone
        {
            get { return _StaffPhone; }
            set
            {
                if (_StaffPhone != value)
                {
                    this.SendPropertyChanging();
                    this._StaffPhone = value;
                    this.SendPropertyChanged("StaffPhone");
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
                    // Once Firm has been loaded or assigned, FirmId can only change through the
                    // Firm property.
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
        #endregion

        #region Associations Collection
        [Association(Name = "Staff_Bill", Storage = "_Bills", ThisKey = "StaffId", OtherKey = "StaffId")]
        public EntitySet<Bill> Bills
        {
            get
            {
                return this._Bills;
            }
            set
            {
                this._Bills.Assign(value);
            }
        }

        [Association(Name = "Staff_IncentiveRate", Storage = "_IncentiveRates", ThisKey = "StaffId", OtherKey = "StaffId")]
        public EntitySet<IncentiveRate> IncentiveRates
        {
            get
            {
                return this._IncentiveRates;
            }
            set
            {
                this._IncentiveRates.Assign(value);
            }
        }
        #endregion

        #region Associations Parent
        [Association(Name = "Firm_Staff", Storage = "_Firm", ThisKey = "FirmId", OtherKey = "FirmId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Firm Firm
        {
            get
            {
                return this._Firm.Entity;
            }
            set
            {
                Firm previousValue = this._Firm.Entity;
                if (((previousValue != value) || (this._Firm.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Firm.Entity = null;
                        previousValue.Staffs.Remove(this);
                    }
                    this._Firm.Entity = value;
                    if ((value != null))
                    {
                        value.Staffs.Add(this);
                        this._FirmId = value.FirmId;
                    }
                    else
                    {
                        // With DeleteOnNull set, LINQ to SQL deletes this staff on submit.
                        this._FirmId = default(long);
                    }
                    this.SendPropertyChanged("Firm");
                }
            }
        }
        #endregion

        #region Construction
        public Staff()
            : base()
        {
            this._Bills = new EntitySet<Bill>(new Action<Bill>(this.attach_Bills), new Action<Bill>(this.detach_Bills));
            this._IncentiveRates = new EntitySet<IncentiveRate>(new Action<IncentiveRate>(this.attach_IncentiveRates), new Action<IncentiveRate>(this.detach_IncentiveRates));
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

        private void attach_Bills(Bill entity)
        {
            this.SendPropertyChanging();
            entity.Staff = this;
        }

        private void detach_Bills(Bill entity)
        {
            this.SendPropertyChanging();
            entity.Staff = null;
        }

        private void attach_IncentiveRates(IncentiveRate entity)
        {
            this.SendPropertyChanging();
            entity.Staff = this;
        }

        private void detach_IncentiveRates(IncentiveRate entity)
        {
            this.SendPropertyChanging();
            entity.Staff = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given Staff onto this instance; Bills, IncentiveRates
        /// and Firm are not copied.
        /// </summary>
        /// <param name="srcStaff">Staff to be copied.</param>
        public void CloneFrom(ref Staff srcStaff)
        {
            this.StaffId = srcStaff.StaffId;
            this.StaffCode = srcStaff.StaffCode;
            this.StaffName = srcStaff.StaffName;
            this.StaffPhone = srcStaff.StaffPhone;
            this.FirmId = srcStaff.FirmId;
            this.CreationDateTime = srcStaff.CreationDateTime;
            this.EditionDateTime = srcStaff.EditionDateTime;
        }

        /// <summary>
        /// Check whether the Staff is the Default Staff of its firm.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // An exact, case-sensitive match against the resource string, as StaffFilter
                // does when it leaves the default staff out.
                if (this.StaffName.Equals(StringResource.DefaultStaffName))
                {
                    return true;
                }

                return false;
            }
            set { this.StaffName = StringResource.DefaultStaffName; }
        }

        /// <summary>
        /// The incentive rate of this staff member for the current financial year of the firm,
        /// or a new rate of 0 when none is stored for that year (as for the firm's default staff
        /// in its first year), since the reports read its Rate unchecked.
        /// </summary>
        public IncentiveRate IncentiveRate
        {
            get
            {
                FYInfo currentFYInfo = this.Firm.CurrentFYInfo;
                if (currentFYInfo == null)
                {
                    return null;
                }

                return this.IncentiveRates.Where(i => i.FYInfoId == currentFYInfo.FYInfoId).FirstOrDefault() ?? new IncentiveRate();
            }
        }

        /// <summary>
        /// The code and the name together, for example "3 - John".
        /// </summary>
        public string StaffCodeAndStaffNameCombination
        {
            get
            {
                return this.StaffCode.ToString() + GlobalUtilities.Space + GlobalUtilities.Hyphan + GlobalUtilities.Space + this.StaffName;
            }
        }

        public string StaffCodeText
        {
            get
            {
                // A failed parse shows the raw typed text.
                if (this.StaffCode != GlobalUtilities.InvalidNumber)
                    return this.StaffCode.ToString();
                else
                    return this._staffCodeText;
            }
            set
            {
                if (value == this.StaffCode.ToString())
                    return;

                try
                {
                    this.StaffCode = Convert.ToInt32(value);
                }
                catch (Exception)
                {
                    this.StaffCode = GlobalUtilities.InvalidNumber;
                }

                this._staffCodeText = value;
            }
        }

        /// <summary>
        /// Checks whether StaffCode is Valid or not. Code 0 belongs to the default staff.
        /// </summary>
        private string ValidateStaffCode()
        {
            if (this.StaffCode == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_Staff_InvalidStaffCode;
            }

            if (this.StaffCodeText.IsNumeric(false, false))
            {
                if (this.StaffCode > 0)
                {
                    return ValidateValue(StringResource.StaffCode, this.StaffCode, MinApplicableStaffCode);
                }
            }

            return StringResource.Error_Staff_InvalidStaffCode;
        }

        /// <summary>
        /// Checks whether StaffName is Valid or not.
        /// </summary>
        private string ValidateStaffName()
        {
            if (this.StaffName.IsEmpty())
            {
                return StringResource.Error_Staff_StaffName_Empty;
            }

            string errString = ValidateLength(StringResource.Name, this.StaffName.Length, MinStaffNameLength, MaxStaffNameLength);
            if (errString == null)
            {
                // The same characters as StaffFilter accepts: letters, digits and spaces.
                List<char> symbols = new List<char>();
                symbols.Add(GlobalUtilities.Space);
                if (this.StaffName.ContainsSymbol(symbols))
                {
                    return StringResource.Error_Staff_StaffName_SymbolsPresent;
                }

                return null;
            }

            return errString;
        }

        /// <summary>
        /// The phone is optional; when present it must fit VarChar(16) and pass IsPhoneNumeric.
        /// </summary>
        private string ValidateStaffPhone()
        {
            if (this.StaffPhone.IsEmpty())
            {
                return null;
            }

            string errString = ValidateLength(StringResource.Phone, this.StaffPhone.Length, MinStaffPhoneLength, MaxStaffPhoneLength);
            if (errString == null)
            {
                if (this.StaffPhone.IsPhoneNumeric())
                {
                    return null;
                }

                return StringResource.Error_Staff_InvalidPhoneNumber;
            }

            return errString;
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
                case "StaffCode":
                    error = this.ValidateStaffCode();
                    break;

                case "StaffName":
                    error = this.ValidateStaffName();
                    break;

                case "StaffPhone":
                    error = this.ValidateStaffPhone();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Checks whether this Staff is valid or not.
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
        /// Gets the String that represents this Staff.
        /// </summary>
        /// <returns>The StaffName.</returns>
        public override string ToString()
        {
            return this.StaffName;
        }
        #endregion

        #region Interfaces Impl
        public bool Equals(Staff other)
        {
            // Identity is StaffId alone. Two unsaved staff both have 0 and compare equal.
            if (this.StaffId == other.StaffId)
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
