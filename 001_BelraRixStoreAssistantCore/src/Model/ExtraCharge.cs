using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class ExtraCharge
    /// <summary>
    /// Extra charge row in dbo.ExtraCharges. Every bill has its own extra charge row; the charge
    /// applies only when IsTaken is set, either as a flat amount or as a rate in percent of the
    /// gross total (see Bill.TotalExtraCharge).
    /// </summary>
    [Table(Name = "dbo.ExtraCharges")]
    public class ExtraCharge : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<ExtraCharge>
    {

        #region Statics
        /// <summary>
        /// One shared instance with an empty name is raised before every change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        /// <summary>
        /// This list drives both GetValidationError and IsValid, in this order.
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[] { "FlatAmount", "GrossRate" };
        #endregion

        #region Fields
        private long _ExtraChargeId;
        private bool _IsTaken;
        private bool _IsFlat;
        private bool _IsGross;
        private double _FlatAmount;
        private double _GrossRate;

        /// <summary>
        /// The last raw text entered, shown while the parsed value is the invalid sentinel.
        /// </summary>
        private string _flatAmountText = "";
        private string _grossRateText = "";

        private EntitySet<Bill> _Bills;
        #endregion

        #region Properties
        /// <summary>
        /// ExtraCharge Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_ExtraChargeId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long ExtraChargeId
        {
            get { return _ExtraChargeId; }
            set
            {
                if (_ExtraChargeId != value)
                {
                    this.SendPropertyChanging();
                    this._ExtraChargeId = value;
                    this.SendPropertyChanged("ExtraChargeId");
                }
            }
        }

        [Column(Storage = "_IsTaken", DbType = "Bit NOT NULL")]
        public bool IsTaken
        {
            get { return _IsTaken; }
            set
            {
                if (_IsTaken != value)
                {
                    this.SendPropertyChanging();
                    this._IsTaken = value;
                    this.SendPropertyChanged("IsTaken");
                }
            }
        }

        [Column(Storage = "_IsFlat", DbType = "Bit NOT NULL")]
        public bool IsFlat
        {
            get { return _IsFlat; }
            set
            {
                if (_IsFlat != value)
                {
                    this.SendPropertyChanging();
                    this._IsFlat = value;
                    this.SendPropertyChanged("IsFlat");
                }
            }
        }

        [Column(Storage = "_IsGross", DbType = "Bit NOT NULL")]
        public bool IsGross
        {
            get { return _IsGross; }
            set
            {
                if (_IsGross != value)
                {
                    this.SendPropertyChanging();
                    this._IsGross = value;
                    this.SendPropertyChanged("IsGross");
                }
            }
        }

        [Column(Storage = "_FlatAmount", DbType = "Float NOT NULL")]
        public double FlatAmount
        {
            get { return _FlatAmount; }
            set
            {
                if (_FlatAmount != value)
                {
                    this.SendPropertyChanging();
                    this._FlatAmount = value;
                    this.SendPropertyChanged("FlatAmount");
                }
            }
        }

        /// <summary>
        /// The extra charge in percent of the gross total.
        /// </summary>
        [Column(Storage = "_GrossRate", DbType = "Float NOT NULL")]
        public double GrossRate
        {
            get { return _GrossRate; }
            set
            {
                if (_GrossRate != value)
                {
                    this.SendPropertyChanging();
                    this._GrossRate = value;
                    this.SendPropertyChanged("GrossRate");
                }
            }
        }
        #endregion

        #region Associations Collection
        [Association(Name = "ExtraCharge_Bill", Storage = "_Bills", ThisKey = "ExtraChargeId", OtherKey = "ExtraChargeId")]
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
        #endregion

        #region Construction
        public ExtraCharge()
            : base()
        {
            this._Bills = new EntitySet<Bill>(new Action<Bill>(this.attach_Bills), new Action<Bill>(this.detach_Bills));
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
            entity.ExtraCharge = this;
        }

        private void detach_Bills(Bill entity)
        {
            this.SendPropertyChanging();
            entity.ExtraCharge = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given ExtraCharge onto this instance; Bills are not
        /// copied.
        /// </summary>
        /// <param name="srcExtraCharge">ExtraCharge to be copied.</param>
        public void CloneFrom(ref ExtraCharge srcExtraCharge)
        {
            this.ExtraChargeId = srcExtraCharge.ExtraChargeId;
            this.IsTaken = srcExtraCharge.IsTaken;
            this.IsFlat = srcExtraCharge.IsFlat;
            this.IsGross = srcExtraCharge.IsGross;
            this.FlatAmount = srcExtraCharge.FlatAmount;
            this.GrossRate = srcExtraCharge.GrossRate;
        }

        public string FlatAmountText
        {
            get
            {
                // A failed parse shows the raw typed text.
                if (this.FlatAmount != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.FlatAmount);
                else
                    return this._flatAmountText;
            }
            set
            {
                if (value == this.FlatAmount.ToString())
                    return;

                try
                {
                    this.FlatAmount = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.FlatAmount = GlobalUtilities.InvalidNumber;
                }

                this._flatAmountText = value;
            }
        }

        public string GrossRateText
        {
            get
            {
                if (this.GrossRate != GlobalUtilities.InvalidNumber)
                    return string.Format("{0:F2}", this.GrossRate);
                else
                    return this._grossRateText;
            }
            set
            {
                if (value == this.GrossRate.ToString())
                    return;

                try
                {
                    this.GrossRate = Convert.ToDouble(value).Round();
                }
                catch (Exception)
                {
                    this.GrossRate = GlobalUtilities.InvalidNumber;
                }

                this._grossRateText = value;
            }
        }

        /// <summary>
        /// Checked only for a taken flat extra charge, which must be above 0. Otherwise the amount
        /// is reset to 0, so IsValid can change the extra charge.
        /// </summary>
        private string ValidateFlatAmount()
        {
            if ((this.IsTaken == true) && (this.IsFlat == true))
            {
                if (this.FlatAmount != GlobalUtilities.InvalidNumber)
                {
                    if (this.FlatAmountText.IsNumeric(true, false))
                    {
                        if (this.FlatAmount > 0)
                            return null;
                    }
                }

                return StringResource.Error_ExtraCharge_InvalidFlatAmount;
            }

            this.FlatAmount = 0;
            return null;
        }

        /// <summary>
        /// Checked only for a taken gross extra charge, whose rate must be above 0. Otherwise the
        /// rate is reset to 0.
        /// </summary>
        private string ValidateGrossRate()
        {
            if ((this.IsTaken == true) && (this.IsGross == true))
            {
                if (this.GrossRate != GlobalUtilities.InvalidNumber)
                {
                    if (this.GrossRateText.IsNumeric(true, false))
                    {
                        if (this.GrossRate > 0)
                            return null;
                    }
                }

                return StringResource.Error_ExtraCharge_InvalidGrossRate;
            }

            this.GrossRate = 0;
            return null;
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
                case "FlatAmount":
                    error = this.ValidateFlatAmount();
                    break;

                case "GrossRate":
                    error = this.ValidateGrossRate();
                    break;
            }

            return error;
        }

        /// <summary>
        /// No extra charge; when one is taken it starts as a flat amount.
        /// </summary>
        public void SetDefaultValues()
        {
            this.IsTaken = false;
            this.IsFlat = true;
            this.IsGross = false;
            this.FlatAmount = 0;
            this.GrossRate = 0;
        }

        /// <summary>
        /// Checks whether this extra charge is valid. The list is not cleared: the bill collects
        /// all its messages in one list.
        /// </summary>
        /// <param name="errors">List to which this extra charge's error messages are added.</param>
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
        public bool Equals(ExtraCharge other)
        {
            // Identity is ExtraChargeId alone.
            if (this.ExtraChargeId == other.ExtraChargeId)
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
