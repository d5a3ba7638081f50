using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class FYInfo
    /// <summary>
    /// Financial year row in dbo.FYInfos, owned by a Firm. The year starts on the firm's
    /// FYStartDay and FYStartMonth of FYStartYear and lasts one year. The firm's current year is
    /// the one marked IsDefault.
    /// </summary>
    [Table(Name = "dbo.FYInfos")]
    public class FYInfo : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<FYInfo>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        #endregion

        #region Fields
        private long _FYInfoId;
        private int _FYStartYear;
        private long _FirmId;
        private bool _IsDefault;
        private DateTime _DateInUse;
        private DateTime _CreationDateTime;
        private DateTime _EditionDateTime;

        private EntitySet<Bill> _Bills;
        private EntitySet<Lot> _Lots;
        private EntityRef<Firm> _Firm;
        #endregion

        #region Properties
        /// <summary>
        /// FYInfo Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_FYInfoId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long FYInfoId
        {
            get { return _FYInfoId; }
            set
            {
                if (_FYInfoId != value)
                {
                    this.SendPropertyChanging();
                    this._FYInfoId = value;
                    this.SendPropertyChanged("FYInfoId");
                }
            }
        }

        /// <summary>
        /// The calendar year in which this financial year starts.
        /// </summary>
        [Column(Storage = "_FYStartYear", DbType = "Int NOT NULL")]
        public int FYStartYear
        {
            get { return _FYStartYear; }
            set
            {
                if (_FYStartYear != value)
                {
                    this.SendPropertyChanging();
                    this._FYStartYear = value;
                    this.SendPropertyChanged("FYStartYear");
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

        /// <summary>
        /// Marks the firm's current financial year.
        /// </summary>
        [Column(Storage = "_IsDefault", DbType = "Bit NOT NULL")]
        public bool IsDefault
        {
            get { return _IsDefault; }
            set
            {
                if (_IsDefault != value)
                {
                    this.SendPropertyChanging();
                    this._IsDefault = value;
                    this.SendPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// The working date of this year: the date new bills start with, kept between sessions.
        /// </summary>
        [Column(Storage = "_DateInUse", DbType = "DateTime NOT NULL")]
        public DateTime DateInUse
        {
            get { return _DateInUse; }
            set
            {
                if (_DateInUse != value)
                {
                    this.SendPropertyChanging();
                    this._DateInUse = value;
                    this.SendPropertyChanged("DateInUse");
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
        [Association(Name = "FYInfo_Bill", Storage = "_Bills", ThisKey = "FYInfoId", OtherKey = "FYInfoId")]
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

        [Association(Name = "FYInfo_Lot", Storage = "_Lots", ThisKey = "FYInfoId", OtherKey = "FYInfoId")]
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
        [Association(Name = "Firm_FYInfo", Storage = "_Firm", ThisKey = "FirmId", OtherKey = "FirmId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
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
                        previousValue.FYInfos.Remove(this);
                    }
                    this._Firm.Entity = value;
                    if ((value != null))
                    {
                        value.FYInfos.Add(this);
                        this._FirmId = value.FirmId;
                    }
                    else
                    {
                        // With DeleteOnNull set, LINQ to SQL deletes this year on submit.
                        this._FirmId = default(long);
                    }
                    this.SendPropertyChanged("Firm");
                }
            }
        }
        #endregion

        #region Construction
        public FYInfo()
            : base()
        {
            this._Bills = new EntitySet<Bill>(new Action<Bill>(this.attach_Bills), new Action<Bill>(this.detach_Bills));
            this._Lots = new EntitySet<Lot>(new Action<Lot>(this.attach_Lots), new Action<Lot>(this.detach_Lots));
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
            entity.FYInfo = this;
        }

        private void detach_Bills(Bill entity)
        {
            this.SendPropertyChanging();
            entity.FYInfo = null;
        }

        private void attach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.FYInfo = this;
        }

        private void detach_Lots(Lot entity)
        {
            this.SendPropertyChanging();
            entity.FYInfo = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given FYInfo onto this instance; Bills, Lots and Firm
        /// are not copied.
        /// </summary>
        /// <param name="srcFYInfo">FYInfo to be copied.</param>
        public void CloneFrom(ref FYInfo srcFYInfo)
        {
            this.FYInfoId = srcFYInfo.FYInfoId;
            this.FYStartYear = srcFYInfo.FYStartYear;
            this.FirmId = srcFYInfo.FirmId;
            this.IsDefault = srcFYInfo.IsDefault;
            this.DateInUse = srcFYInfo.DateInUse;
            this.CreationDateTime = srcFYInfo.CreationDateTime;
            this.EditionDateTime = srcFYInfo.EditionDateTime;
        }

        /// <summary>
        /// The first day of this financial year: the firm's FYStartDay and FYStartMonth in
        /// FYStartYear. Firm must be loaded or assigned.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return new DateTime(this.FYStartYear, this.Firm.FYStartMonth, this.Firm.FYStartDay);
            }
        }

        /// <summary>
        /// Checks whether the date, whatever its time of day, falls within this financial year,
        /// from StartDate to the last day of the year that starts then.
        /// </summary>
        public bool Contains(DateTime date)
        {
            DateTime startDate = this.StartDate;
            if (date.Date >= startDate && date.Date <= GlobalUtilities.GetEndDateOfYear(startDate).Date)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Operators
        /// <summary>
        /// A financial year is later than another when it starts in a later year.
        /// </summary>
        public static bool operator >(FYInfo left, FYInfo right)
        {
            return left.FYStartYear > right.FYStartYear;
        }

        public static bool operator <(FYInfo left, FYInfo right)
        {
            return left.FYStartYear < right.FYStartYear;
        }
        #endregion

        #region Base Overrides
        /// <summary>
        /// Gets the String that represents this FYInfo.
        /// </summary>
        /// <returns>The start and end years, for example "2024-2025", or the one year when the
        /// financial year is a calendar year.</returns>
        public override string ToString()
        {
            int endYear = GlobalUtilities.GetEndDateOfYear(this.StartDate).Year;
            if (endYear == this.FYStartYear)
            {
                return this.FYStartYear.ToString();
            }

            return this.FYStartYear.ToString() + GlobalUtilities.Hyphan + endYear.ToString();
        }
        #endregion

        #region Interfaces Impl
        /// <summary>
        /// Orders financial years by their start year, earliest first.
        /// </summary>
        public int CompareTo(object obj)
        {
            FYInfo fYInfo = obj as FYInfo;

            if (fYInfo == null)
            {
                throw new ArgumentException("Object is not of type FYInfo");
            }

            return this.FYStartYear.CompareTo(fYInfo.FYStartYear);
        }

        public bool Equals(FYInfo other)
        {
            // Identity is FYInfoId alone. Two unsaved years both have 0 and compare equal.
            if (this.FYInfoId == other.FYInfoId)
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
