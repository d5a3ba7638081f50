/*
 * Maps a row of the Taxes table to a LINQ to SQL entity that belongs to one Firm, owns a set of
 * Category rows and validates its own fields for editing. Each scalar setter raises
 * PropertyChanging before a real change and PropertyChanged after it, which is what LINQ to SQL
 * change tracking and bound views listen to. TaxCodeText and TaxRateText parse user text into
 * TaxCode and TaxRate. When parsing fails they store GlobalUtilities.InvalidNumber and keep the
 * raw text, and the validators then read both the number and that text. IsValid runs
 * GetValidationError for each name in ValidatedProperties and collects the messages.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
   [Table(Name = "dbo.Taxes")]
   public class Tax : ModelBase, INotifyPropertyChanging, INotifyPropertyChanged, IComparable, IEquatable<Tax>
   {
      #region Constants to define properties domain requirements such as size, type and length

      public const int MinTaxNameLength = 1;
      /// <summary>
      /// Equals the VarChar(32) size of the TaxName column, so a name that passes the length check
      /// fits the column.
      /// </summary>
      public const int MaxTaxNameLength = 32;
      public const int MinTaxCodeLength = 0; //Min length can be 0.
      public const int MaxTaxCodeLength = 16;
      public const int MinTaxRateTextLength = 1;
      public const int MaxTaxRateTextLength = 4;
      public const int MinNameOnBillLength = 1;
      /// <summary>
      /// Equals the VarChar(8) size of the NameOnBill column.
      /// </summary>
      public const int MaxNameOnBillLength = 8;

      /// <summary>
      /// Bounds handed to ValidateValue in ValidateTaxCode; only codes above zero are checked
      /// against them.
      /// </summary>
      public const int MinApplicableTaxCode = 1;
      public const int MaxApplicableTaxCode = 9;

      #endregion

      #region Private Members

      /// <summary>
      /// One shared instance with an empty property name is reused for every PropertyChanging
      /// raise, so no property is named and nothing is allocated per change.
      /// </summary>
      private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

      private long _TaxId;
      private double _TaxRate;
      private String _TaxName;
      private int _TaxCode;
      private DateTime _CreationDateTime;
      private DateTime _EditionDateTime;
      private String _NameOnBill;
      private long _FirmId;

      private EntitySet<Category> _Categories;

      /// <summary>
      /// Holds the parent firm, loaded on demand or assigned; its HasLoadedOrAssignedValue decides
      /// whether FirmId may still be set directly.
      /// </summary>
      private EntityRef<Firm> _Firm;

      #endregion

      #region Constructor

      public Tax()
      {
         // The callbacks run when a category is added to or removed from the set, so each
         // Category.Tax back-reference follows the collection.
         _Categories = new EntitySet<Category>(attach_Categories, detach_Categories);
         _Firm = default(EntityRef<Firm>);
      }

      #endregion

      #region ORM Associations

      /// <summary>
      /// The database identity column generates the key, and AutoSync.OnInsert writes it back into
      /// the entity after insert.
      /// </summary>
      [Column(Storage = "_TaxId", AutoSync = AutoSync.OnInsert, DbType = "BigInt NOT NULL IDENTITY",
         IsPrimaryKey = true, IsDbGenerated = true)]
      public long TaxId
      {
         get { return _TaxId; }
         set
         {
            // Events fire only when the value really differs, so assigning the same value leaves
            // the entity unchanged in the tracker; every column setter follows this pattern.
            if(_TaxId != value)
            {
               SendPropertyChanging();
               _TaxId = value;
               SendPropertyChanged("TaxId");
            }
         }
      }

      [Column(Storage = "_TaxRate", DbType = "Float NOT NULL")]
      public double TaxRate
      {
         get { return _TaxRate; }
         set
         {
            if(_TaxRate != value)
            {
               SendPropertyChanging();
               _TaxRate = value;
               SendPropertyChanged("TaxRate");
            }
         }
      }

      [Column(Storage = "_TaxName", DbType = "VarChar(32) NOT NULL", CanBeNull = false)]
      public string TaxName
      {
         get { return _TaxName; }
         set
         {
            if(_TaxName != value)
            {
               SendPropertyChanging();
               _TaxName = value;
               SendPropertyChanged("TaxName");
            }
         }
      }

      [Column(Storage = "_TaxCode", DbType = "Int NOT NULL")]
      public int TaxCode
      {
         get { return _TaxCode; }
         set
         {
            if(_TaxCode != value)
            {
               SendPropertyChanging();
               _TaxCode = value;
               SendPropertyChanged("TaxCode");
            }
         }
      }

      [Column(Storage = "_CreationDateTime", DbType = "DateTime NOT NULL")]
      public DateTime CreationDateTime
      {
         get { return _CreationDateTime; }
         set
         {
            if(_CreationDateTime != value)
            {
               SendPropertyChanging();
               _CreationDateTime = value;
               SendPropertyChanged("CreationDateTime");
            }
         }
      }

      [Column(Storage = "_EditionDateTime", DbType = "DateTime NOT NULL")]
      public DateTime EditionDateTime
      {
         get { return _EditionDateTime; }
         set
         {
            if(_EditionDateTime != value)
            {
               SendPropertyChanging();
               _EditionDateTime = value;
               SendPropertyChanged("EditionDateTime");
            }
         }
      }

      [Column(Storage = "_NameOnBill", DbType = "VarChar(8)")]
      public String NameOnBill
      {
         get { return _NameOnBill; }
         set
         {
            if(_NameOnBill != value)
            {
               SendPropertyChanging();
               _NameOnBill = value;
               SendPropertyChanged("NameOnBill");
            }
         }
      }

      [Column(Storage = "_FirmId", DbType = "BigInt NOT NULL")]
      public long FirmId
      {
         get { return _FirmId; }
         set
         {
            if(_FirmId != value)
            {
               // Once the Firm reference is loaded or assigned, the key may change only through
               // the Firm property. Setting FirmId directly then throws
               // ForeignKeyReferenceAlreadyHasValueException, so the key and the reference cannot
               // disagree.
               if(_Firm.HasLoadedOrAssignedValue)
                  throw new ForeignKeyReferenceAlreadyHasValueException();
               SendPropertyChanging();
               _FirmId = value;
               SendPropertyChanged("FirmId");
            }
         }
      }

      #endregion

      #region Table Relationships

      [Association(Name = "Tax_Category", Storage = "_Categories", ThisKey = "TaxId", OtherKey = "TaxId")]
      public EntitySet<Category> Categories
      {
         get { return _Categories; }
         // Assign refills the existing tracked set instead of replacing the object, so the attach
         // and detach callbacks still run for the items.
         set { _Categories.Assign(value); }
      }

      [Association(Name = "Firm_Tax", Storage = "_Firm", ThisKey = "FirmId",
         OtherKey = "FirmId", IsForeignKey = true)]
      public Firm Firm
      {
         get { return _Firm.Entity; }
         set
         {
            Firm tempFirm = _Firm.Entity;
            // The second condition lets a first assignment through even when both the old and new
            // value are null.
            if((tempFirm != value) || (_Firm.HasLoadedOrAssignedValue == false))
            {
               SendPropertyChanging();
               if(tempFirm != null)
               {
                  // The reference is cleared before this tax is removed from the old firm's Taxes.
                  // If that removal sets Firm back on this tax, the setter then sees no change and
                  // does not re-enter.
                  _Firm.Entity = null;
                  tempFirm.Taxes.Remove(this);
               }
               _Firm.Entity = value;
               if(value != null)
               {
                  value.Taxes.Add(this);
                  // The key is written to the field rather than through FirmId, whose setter would
                  // throw now that _Firm holds an assigned value; assigning null resets it to 0.
                  _FirmId = value.FirmId;
               }
               else
                  _FirmId = default(long);
               SendPropertyChanged("Firm");
            }
         }
      }

      #endregion

      #region INotifyPropertyChanging Members

      [field: NonSerialized]
      public event PropertyChangingEventHandler PropertyChanging;

      protected virtual void SendPropertyChanging()
      {
         if((PropertyChanging != null))
         {
            PropertyChanging(this, emptyChangingEventArgs);
         }
      }

      protected virtual void SendPropertyChanged(String propertyName)
      {
         if((PropertyChanged != null))
         {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
      }

      #endregion

      #region INotifyPropertyChanged Members

      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      private void attach_Categories(Category entity)
      {
         // Called by the Categories set on add, so the new category points back to this tax.
         SendPropertyChanging();
         entity.Tax = this;
      }

      private void detach_Categories(Category entity)
      {
         SendPropertyChanging();
         entity.Tax = null;
      }

      #endregion Table Relationships

      #region Clone Method

      /// <summary>
      /// Copies only the scalar columns through their setters, so change events fire; Firm and
      /// Categories are not copied. Setting FirmId here throws if this tax's Firm is already loaded
      /// or assigned and the ids differ.
      /// </summary>
      public void CloneFrom(ref Tax srcTax)
      {
         TaxId = srcTax.TaxId;
         TaxName = srcTax.TaxName;
         TaxCode = srcTax.TaxCode;
         FirmId = srcTax.FirmId;
         TaxRate = srcTax.TaxRate;
         CreationDateTime = srcTax.CreationDateTime;
         EditionDateTime = srcTax.EditionDateTime;
         NameOnBill = srcTax.NameOnBill;
      }

      #endregion

      #region Custom Properties

      public bool IsDefault
      {
         get
         {
            // True only when the name equals the DefaultTaxName resource and the code is 0; the
            // setter writes that name and GlobalUtilities.DefaultTaxCode.
            if(TaxName.Equals(StringResource.DefaultTaxName) && TaxCode == 0)
            {
               return true;
            }
            else
            {
               return false;
            }
         }
         set
         {
            TaxName = StringResource.DefaultTaxName;
            TaxCode = GlobalUtilities.DefaultTaxCode;
         }
      }

      /// <summary>
      /// The last raw text given to TaxCodeText, returned only while TaxCode is InvalidNumber, so
      /// bad input stays visible for correction.
      /// </summary>
      private string _taxCodeText = "";

      public string TaxCodeText
      {
         get
         {
            if(TaxCode != GlobalUtilities.InvalidNumber)
            {
               return TaxCode.ToString();
            }
            else
            {
               return _taxCodeText;
            }
         }
         set
         {
            // Text equal to the current code's string is ignored. For example, "3" sets TaxCode to
            // 3 and reads back "3". "abc", or "40000", which is outside the Int16 range, makes
            // Convert throw, so TaxCode becomes InvalidNumber and the getter returns the typed
            // text.
            if(value != TaxCode.ToString())
            {
               try
               {
                  TaxCode = Convert.ToInt16(value);
               }
               catch(Exception)
               {
                  TaxCode = GlobalUtilities.InvalidNumber;
               }
               _taxCodeText = value;
            }
         }
      }

      public string ModifiedTaxCode
      {
         get
         {
            // For example, code 4 gives TaxPrefix followed by "4", while 0 or a negative code
            // gives the Asterik value.
            if(TaxCode > 0)
            {
               return (GlobalUtilities.TaxPrefix + TaxCode.ToString());
            }
            else
            {
               return GlobalUtilities.Asterik;
            }
         }
      }

      private string _taxRateText = "";

      public string TaxRateText
      {
         get
         {
            if(TaxRate != GlobalUtilities.InvalidNumber)
            {
               // Two decimals, so a rate of 5 reads as "5.00" and 12.5 as "12.50", with the
               // separator following the current culture.
               return string.Format("{0:F2}", TaxRate);
            }
            else
            {
               return _taxRateText;
            }
         }
         set
         {
            // The comparison uses TaxRate.ToString(), not the two-decimal form, so "5.00" entered
            // for a rate of 5 is parsed again. The parsed value passes through Round before it is
            // stored, and text that cannot be parsed stores InvalidNumber but keeps the text.
            if(value != TaxRate.ToString())
            {
               try
               {
                  TaxRate = Convert.ToDouble(value).Round();
               }
               catch(Exception)
               {
                  TaxRate = GlobalUtilities.InvalidNumber;
               }
               _taxRateText = value;
            }
         }
      }

      #endregion

      #region Validation Region

      /// <summary>
      /// The order here is the order of the messages that IsValid returns.
      /// </summary>
      private static readonly string[] ValidatedProperties = {"TaxName", "NameOnBill", "TaxCode", "TaxRate",};

      private string ValidateTaxName()
      {
         // An empty name gets its own message before the length check; a name of valid length is
         // still rejected if it holds any symbol in the list below.
         if(TaxName.IsEmpty())
         {
            return StringResource.Error_Tax_TaxName_Empty;
         }
         string result = ValidateLength(StringResource.Name, TaxName.Length, MinTaxNameLength, MaxTaxNameLength);
         if(result == null)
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
            if(TaxName.ContainsSymbol(symbols))
               return StringResource.Error_Tax_TaxName_SymbolsPresent;
            else
               return null;
         }
         return result;
      }

      private string ValidateTaxRate()
      {
         // A rate passes only if it parsed, its text passes IsNumeric(true, false) and it is
         // strictly above zero, so a rate of 0 is rejected.
         if(TaxRate == GlobalUtilities.InvalidNumber)
         {
            return StringResource.Error_Tax_InvalidTaxRate;
         }
         else
         {
            if(TaxRateText.IsNumeric(true, false))
            {
               if(TaxRate > 0)
               {
                  return null;
               }
               else
               {
                  return StringResource.Error_Tax_InvalidTaxRate;
               }
            }
            else
            {
               return StringResource.Error_Tax_InvalidTaxRate;
            }
         }
      }

      private string ValidateTaxCode()
      {
         // The code must have parsed and its text must pass IsNumeric(false, false).
         if(TaxCode == GlobalUtilities.InvalidNumber)
         {
            return StringResource.Error_Tax_InvalidTaxCode;
         }
         else
         {
            if(TaxCodeText.IsNumeric(false, false))
            {
               // Only positive codes reach the range check against MinApplicableTaxCode and
               // MaxApplicableTaxCode.
               if(TaxCode > 0)
               {
                  string result = ValidateValue(StringResource.TaxCode, TaxCode, MinApplicableTaxCode, MaxApplicableTaxCode);
                  return result;
               }
               else
               {
                  return StringResource.Error_Tax_InvalidTaxCode;
               }
            }
            else
            {
               return StringResource.Error_Tax_InvalidTaxCode;
            }
         }
      }

      private string ValidateNameOnBill()
      {
         // Hyphen is the only symbol rejected in the name printed on bills.
         if(NameOnBill.IsEmpty())
         {
            return StringResource.Error_Tax_NameOnBill_Empty;
         }
         string result = ValidateLength(StringResource.Name, NameOnBill.Length, MinNameOnBillLength, MaxNameOnBillLength);
         if(result == null)
         {
            List<char> symbols = new List<char>();
            symbols.Add(GlobalUtilities.Hyphan);
            if(NameOnBill.ContainsSymbol(symbols))
               return StringResource.Error_Tax_NameOnBill_SymbolsPresent;
            else
               return null;
         }
         return result;
      }

      protected override string GetValidationError(string propertyName)
      {
         // Names missing from ValidatedProperties return null before the switch, so any such
         // property counts as valid.
         if(Array.IndexOf(ValidatedProperties, propertyName) < 0)
            return null;

         string result = null;

         switch(propertyName)
         {
               #region switch propertyName
            case "TaxName":
               result = ValidateTaxName();
               break;

            case "TaxRate":
               result = ValidateTaxRate();
               break;

            case "TaxCode":
               result = ValidateTaxCode();
               break;

            case "NameOnBill":
               result = ValidateNameOnBill();
               break;

            #endregion

            default:
               break;
         }

         return result;
      }

      #endregion

      #region Public Methods

      public void SetDefaultValues()
      {
         // DateTime.Now is read twice, so the two local-time stamps can differ by a tick.
         CreationDateTime = DateTime.Now;
         EditionDateTime = DateTime.Now;
      }

      public override bool IsValid(ref List<string> errors)
      {
         // The caller's list is cleared first, so messages from an earlier call do not pile up.
         errors.Clear();
         string error = null;
         foreach(string propertyName in ValidatedProperties)
         {
            error = GetValidationError(propertyName);
            if(error != null)
               errors.Add(error);
         }

         if(errors.Count != 0)
            return false;
         else
            return true;
      }

      public override string ToString()
      {
         return TaxName;
      }

      public int CompareTo(object obj)
      {
         // Null or a non-Tax argument throws ArgumentException; ordering is by TaxName using
         // culture-sensitive string comparison.
         Tax tax = obj as Tax;
         if(tax == null)
            throw new ArgumentException("Object is not of type Tax");
         return TaxName.CompareTo(tax.TaxName);
      }

      public bool Equals(Tax other)
      {
         // Equality rests on TaxId alone, so two unsaved taxes both holding id 0 compare equal
         // whatever their other fields.
         if(TaxId == other.TaxId)
            return true;
         return false;
      }

      public void OnDispose()
      {
      }

      #endregion
   }
}
