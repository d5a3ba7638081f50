using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class IncentiveRate
    /// <summary>
    /// Incentive rate row in dbo.IncentiveRates: the rate in percent of the incentivable sale
    /// that a Staff member earns in one financial year (FYInfoId).
    /// </summary>
    [Table(Name = "dbo.IncentiveRates")]
    public class IncentiveRate : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<IncentiveRate>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// This list drives both GetValidationError and IsValid.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "Rate" };
        #endregion

        #region Fields
        private long _IncentiveRateId;
        private long _StaffId;
        private long _FYInfoId;
        private double _Rate;

        /// <summary>
        /// The last raw text entered, shown while Rate holds the invalid sentinel.
        /// </summary>
        private string _rateText = "";

        private EntityRef<Staff> _Staff;
        #endregion

        #region Properties
        /// <summary>
        /// IncentiveRate Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_IncentiveRateId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long IncentiveRateId
        {
            get { return _IncentiveRateId; }
            set
            {
                if (_IncentiveRateId != value)
                {
                    this.SendPropertyChanging();
                    this._IncentiveRateId = value;
                    this.SendPropertyChanged("IncentiveRateId");
                }
            }
        }

        [Column(Storage = "_StaffId", DbType = "BigInt NOT NULL")]
        public long StaffId
        {
            get { return _StaffId; }
            set
            {
                if (_StaffId != value)
                {
                    // Once Staff has been loaded or assigned, StaffId can only change through the
                    // Staff property.
                    if (this._Staff.HasLoadedOrAssignedValue)
                    {
                        throw new ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._StaffId = value;
                    this.SendPropertyChanged("StaffId");
                }
            }
        }

        /// <summary>
        /// The financial year this rate applies to.
        /// </summary>
        [Column(Storage = "_FYInfoId", DbType = "BigInt NOT NULL")]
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
        /// The incentive in percent of the incentivable sale.
        /// </summary>
        [Column(Storage = "_Rate", DbType = "Float NOT NULL")]
        public double Rate
        {
            get { return _Rate; }
            set
            {
                if (_Rate != value)
                {
                    this.SendPropertyChanging();
                    this._Rate = value;
                    this.SendPropertyChanged("Rate");
                }
            }
        }
        #endregion

        #region Associations Parent
        [Association(Name = "Staff_IncentiveRate", Storage = "_Staff", ThisKey = "StaffId", OtherKey = "StaffId", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public Staff Staff
        {
            get
            {
                return this._Staff.Entity;
            }
            set
            {
                Staff previousValue = this._Staff.Entity;
                if (((previousValue != value) || (this._Staff.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._Staff.Entity = null;
                        previousValue.IncentiveRates.Remove(this);
                    }
                    this._Staff.Entity = value;
                    if ((value != null))
                    {
                        value.IncentiveRates.Add(this);
                        this._StaffId = value.StaffId;
                    }
                    else
                    {
                        // With DeleteOnNull set, LINQ to SQL deletes this rate on submit.
                        this._StaffId = default(long);
                    }
                    this.SendPropertyChanged("Staff");
                }
            }
        }
        #endregion

        #region Construction
        public IncentiveRate()
            : base()
        {
            this._Staff = default(EntityRef<Staff>);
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
        /// Copies the column values of the given IncentiveRate onto this instance; Staff is not
        /// copied.
        /// </summary>
        /// <param name="srcIncentiveRate">IncentiveRate to be copied.</param>
        public void CloneFrom(ref IncentiveRate srcIncentiveRate)
        {
            this.IncentiveRateId = srcIncentiveRate.IncentiveRateId;
            this.StaffId = srcIncentiveRate.StaffId;
            this.FYInfoId = srcIncentiveRate.FYInfoId;
            this.Rate = srcIncentiveRate.Rate;
        }

        public string RateText
        {
            get
            {
                // A failed parse shows the raw typed text.
                if (this.Rate != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.Rate);
                else
                    return this._rateText;
            }
            set
            {
                if (value == this.Rate.ToString())
                    return;

                try
                {
                    this.Rate = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.Rate = GlobalUtilities.InvalidNumber;
                }

                this._rateText = value;
            }
        }

        /// <summary>
        /// The rate must be a number of 0 or more.
        /// </summary>
        private string ValidateRate()
        {
            if (this.Rate != GlobalUtilities.InvalidNumber)
            {
                if (this.RateText.IsNumeric(true, false))
                {
                    if (this.Rate >= 0)
                        return null;
                }
            }

            return StringResource.Error_IncentiveRate_InvalidRate;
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
                case "Rate":
                    error = this.ValidateRate();
                    break;
            }

            return error;
        }

        /// <summary>
        /// Checks whether this IncentiveRate is valid or not.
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

        #region Interfaces Impl
        public bool Equals(IncentiveRate other)
        {
            // Identity is IncentiveRateId alone.
            if (this.IncentiveRateId == other.IncentiveRateId)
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
