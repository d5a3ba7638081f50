using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    #region Class Discount
    /// <summary>
    /// Discount row in dbo.Discounts. Every bill has its own discount row; the discount applies
    /// only when IsGiven is set, either as a flat amount or as a rate in percent of the gross
    /// total (see Bill.TotalDiscount).
    /// </summary>
    [Table(Name = "dbo.Discounts")]
    public class Discount : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IEquatable<Discount>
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
        private long _DiscountId;
        private bool _IsGiven;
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
        /// Discount Unique Identifier.
        /// This is Primary Key, Auto-Incremented by Database.
        /// </summary>
        [Column(Storage = "_DiscountId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public long DiscountId
        {
            get { return _DiscountId; }
            set
            {
                if (_DiscountId != value)
                {
                    this.SendPropertyChanging();
                    this._DiscountId = value;
                    this.SendPropertyChanged("DiscountId");
                }
            }
        }

        [Column(Storage = "_IsGiven", DbType = "Bit NOT NULL")]
        public bool IsGiven
        {
            get { return _IsGiven; }
            set
            {
                if (_IsGiven != value)
                {
                    this.SendPropertyChanging();
                    this._IsGiven = value;
                    this.SendPropertyChanged("IsGiven");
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
        /// The discount in percent of the gross total.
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
        [Association(Name = "Discount_Bill", Storage = "_Bills", ThisKey = "DiscountId", OtherKey = "DiscountId")]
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
        public Discount()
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
            entity.Discount = this;
        }

        private void detach_Bills(Bill entity)
        {
            this.SendPropertyChanging();
            entity.Discount = null;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Copies the column values of the given Discount onto this instance; Bills are not
        /// copied.
        /// </summary>
        /// <param name="srcDiscount">Discount to be copied.</param>
        public void CloneFrom(ref Discount srcDiscount)
        {
            this.DiscountId = srcDiscount.DiscountId;
            this.IsGiven = srcDiscount.IsGiven;
            this.IsFlat = srcDiscount.IsFlat;
            this.IsGross = srcDiscount.IsGross;
            this.FlatAmount = srcDiscount.FlatAmount;
            this.GrossRate = srcDiscount.GrossRate;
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
        /// Checked only for a given flat discount, which must be above 0. Otherwise the amount is
        /// reset to 0, so IsValid can change the discount.
        /// </summary>
        private string ValidateFlatAmount()
        {
            if ((this.IsGiven == true) && (this.IsFlat == true))
            {
                if (this.FlatAmount != GlobalUtilities.InvalidNumber)
                {
                    if (this.FlatAmountText.IsNumeric(true, false))
                    {
                        if (this.FlatAmount > 0)
                            return null;
                    }
                }

                return StringResource.Error_Discount_InvalidFlatAmount;
            }

            this.FlatAmount = 0;
            return null;
        }

        /// <summary>
        /// Checked only for a given gross discount, whose rate must be above 0. Otherwise the rate
        /// is reset to 0.
        /// </summary>
        private string ValidateGrossRate()
        {
            if ((this.IsGiven == true) && (this.IsGross == true))
            {
                if (this.GrossRate != GlobalUtilities.InvalidNumber)
                {
                    if (this.GrossRateText.IsNumeric(true, false))
                    {
                        if (this.GrossRate > 0)
                            return null;
                    }
                }

                return StringResource.Error_Discount_InvalidGrossRate;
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
        /// No discount; when one is given it starts as a flat amount.
        /// </summary>
        public void SetDefaultValues()
        {
            this.IsGiven = false;
            this.IsFlat = true;
            this.IsGross = false;
            this.FlatAmount = 0;
            this.GrossRate = 0;
        }

        /// <summary>
        /// Checks whether this discount is valid. The list is not cleared: the bill collects all
        /// its messages in one list.
        /// </summary>
        /// <param name="errors">List to which this discount's error messages are added.</param>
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
        public bool Equals(Discount other)
        {
            // Identity is DiscountId alone.
            if (this.DiscountId == other.DiscountId)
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
