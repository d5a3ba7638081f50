using System;
using System.Collections.Generic;
using System.Windows.Controls;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Bill printing and barcode label settings. IsValid checks every name in ValidatedProperties
    /// and reports all failures, not just the first.
    /// </summary>
    public class Option : ModelBase
    {
        #region Constructor
        public Option()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Name of bill template
        /// </summary>
        public string BillTemplate { get; set; }

        /// <summary>
        /// Name of bill list template.
        /// </summary>
        public string BillListTemplate { get; set; }

        /// <summary>
        /// Name of day wise incentive list template.
        /// </summary>
        public string DayWiseIncentiveListTemplate { get; set; }

        /// <summary>
        /// Name of day wise sales list template.
        /// </summary>
        public string DayWiseSalesListTemplate { get; set; }

        /// <summary>
        /// Name of item list template.
        /// </summary>
        public string ItemListTemplate { get; set; }

        /// <summary>
        /// Name of lot list template.
        /// </summary>
        public string LotListTemplate { get; set; }

        /// <summary>
        /// Name of month wise incentive list template.
        /// </summary>
        public string MonthWiseIncentiveListTemplate { get; set; }

        /// <summary>
        /// Name of month wise sales list template.
        /// </summary>
        public string MonthWiseSalesListTemplate { get; set; }

        /// <summary>
        /// Name of purchase list template.
        /// </summary>
        public string PurchaseListTemplate { get; set; }

        /// <summary>
        /// Name of staff list template
        /// </summary>
        public string StaffListTemplate { get; set; }

        /// <summary>
        /// Name of staff wise incentive list template.
        /// </summary>
        public string StaffWiseIncentiveListTemplate { get; set; }

        /// <summary>
        /// Name of vendor list template.
        /// </summary>
        public string VendorListTemplate { get; set; }

        /// <summary>
        /// Name of printer on which to print bill.
        /// </summary>
        public string BillPrinterName { get; set; }

        /// <summary>
        /// Name of printer on which to print barcode label.
        /// </summary>
        public string BarcodeLabelPrinterName { get; set; }

        /// <summary>
        /// Is print firm's name on bill?
        /// </summary>
        public bool PrintFirmNameOnBill { get; set; }

        /// <summary>
        /// Is print firm's address on bill?
        /// </summary>
        public bool PrintFirmAddressOnBill { get; set; }

        ///<summary>
        ///Min length of tax name.
        ///</summary>
        public const int MinTaxNameLength = 1;

        ///<summary>
        ///Max length of tax name.
        ///</summary>
        public const int MaxTaxNameLength = 8;

        /// <summary>
        /// Name of tax.
        /// </summary>
        public string TaxName { get; set; }

        ///<summary>
        ///Min length of bill note 1.
        ///</summary>
        public const int MinBillNote1Length = 1;

        ///<summary>
        ///Max length of bill note 1.
        ///</summary>
        public const int MaxBillNote1Length = 128;

        /// <summary>
        /// Bill's note part 1
        /// </summary>
        public string BillNote1{ get; set; }

        ///<summary>
        ///Min length of bill note 2.
        ///</summary>
        public const int MinBillNote2Length = 1;

        ///<summary>
        ///Max length of bill note 2.
        ///</summary>
        public const int MaxBillNote2Length = 512;

        /// <summary>
        /// Bill's note part 2
        /// </summary>
        public string BillNote2 { get; set; }

        ///<summary>
        ///Min length of bill note 3.
        ///</summary>
        public const int MinBillNote3Length = 1;

        ///<summary>
        ///Max length of bill note 3.
        ///</summary>
        public const int MaxBillNote3Length = 64;

        /// <summary>
        /// Bill's note part 3
        /// </summary>
        public string BillNote3 { get; set; }

        ///<summary>
        ///Min length of bill copies.
        ///</summary>
        public const int MinBillCopiesLength = 1;

        ///<summary>
        ///Max length of bill copies.
        ///</summary>
        public const int MaxBillCopiesLength = 2;

        ///<summary>
        ///Min length of signature heading.
        ///</summary>
        public const int MinSignatureHeadingLength = 1;

        ///<summary>
        ///Max length of signature heading.
        ///</summary>
        public const int MaxSignatureHeadingLength = 32;

        /// <summary>
        /// Bill's signature heading
        /// </summary>
        public string SignatureHeading { get; set; }

        ///<summary>
        ///Min applicable value for barcode left margin.
        ///</summary>
        public const int MinApplicableBarcodeLeftMargin = 1;

        ///<summary>
        ///Max applicable value for barcode left margin.
        ///</summary>
        public const int MaxApplicableBarcodeLeftMargin = 500;

        ///<summary>
        ///Min applicable value for barcode top margin.
        ///</summary>
        public const int MinApplicableBarcodeTopMargin = 1;

        ///<summary>
        ///Max applicable value for barcode top margin.
        ///</summary>
        public const int MaxApplicableBarcodeTopMargin = 500;

        ///<summary>
        ///Min applicable value for bill copies.
        ///</summary>
        public const int MinApplicableBillCopies = 1;

        ///<summary>
        ///Max applicable value for bill copies.
        ///</summary>
        public const int MaxApplicableBillCopies = 9;

        /// <summary>
        /// Number of copies of bill to be printed
        /// </summary>
        public short BillCopies { get; set; }

        ///<summary>
        ///Is selling price editable on bill?
        ///</summary>
        public bool EditableSellingPrice { get; set; }
        ///<summary>
        ///String property for number of copies of bill to be printed
        ///</summary>
        public string BillCopiesText
        {
            get
            {
                // BillCopies is a short and is widened to int for this comparison. After a failed
                // parse the number holds InvalidNumber, so the raw typed text is returned instead
                // and the user still sees what was entered.
                if (BillCopies != GlobalUtilities.InvalidNumber)
                {
                    return BillCopies.ToString();
                } //else

                return vBillCopiesText;
            }
            set
            {
                // Entering the text the number already shows changes nothing, and vBillCopiesText
                // keeps its old value.
                if (value == BillCopies.ToString())
                {
                    return;
                } //else

                // Convert.ToInt16 returns 0 for null. It throws for empty, non-numeric or
                // out-of-range text, so "40000" overflows a short and lands in the catch.
                try
                {
                    BillCopies = Convert.ToInt16(value);
                }
                catch(Exception)
                {
                    // Any conversion failure stores InvalidNumber so that ValidateBillCopies
                    // reports it. The raw text is still kept below.
                    BillCopies = (short)GlobalUtilities.InvalidNumber;
                } //finish

                // Only read back by the getter while BillCopies holds InvalidNumber.
                vBillCopiesText = value;
            }
        }
        /// <summary>
        /// Starts empty and matters only after a failed parse has set it.
        /// </summary>
        private string vBillCopiesText = "";


        ///<summary>
        ///Printer left margin
        ///</summary>
        public short BarcodeLeftMargin { get; set; }
        ///<summary>
        ///String property for barcode left margin
        ///</summary>
        public string BarcodeLeftMarginText
        {
            // Same rule as BillCopiesText: the number as text when valid, otherwise the raw typed
            // text.
            get
            {
                if (BarcodeLeftMargin != GlobalUtilities.InvalidNumber)
                {
                    return BarcodeLeftMargin.ToString();
                } //else

                return vBarcodeLeftMarginText;
            }
            // Same parsing as BillCopiesText. Matching text is a no-op, any conversion failure
            // stores InvalidNumber, and the raw text is kept.
            set
            {
                if (value == BarcodeLeftMargin.ToString())
                {
                    return;
                } //else

                try
                {
                    BarcodeLeftMargin = Convert.ToInt16(value);
                }
                catch (Exception)
                {
                    BarcodeLeftMargin = (short)GlobalUtilities.InvalidNumber;
                } //finish

                vBarcodeLeftMarginText = value;
            }
        }
        private string vBarcodeLeftMarginText = "";

        ///<summary>
        ///Printer top margin
        ///</summary>
        public short BarcodeTopMargin { get; set; }
        ///<summary>
        ///String property for barcode top margin
        ///</summary>
        public string BarcodeTopMarginText
        {
            // Same rule as BillCopiesText: the number as text when valid, otherwise the raw typed
            // text.
            get
            {
                if (BarcodeTopMargin != GlobalUtilities.InvalidNumber)
                {
                    return BarcodeTopMargin.ToString();
                } //else

                return vBarcodeTopMarginText;
            }
            // Same parsing as BillCopiesText. Matching text is a no-op, any conversion failure
            // stores InvalidNumber, and the raw text is kept.
            set
            {
                if (value == BarcodeTopMargin.ToString())
                {
                    return;
                } //else

                try
                {
                    BarcodeTopMargin = Convert.ToInt16(value);
                }
                catch (Exception)
                {
                    BarcodeTopMargin = (short)GlobalUtilities.InvalidNumber;
                } //finish

                vBarcodeTopMarginText = value;
            }
        }
        private string vBarcodeTopMarginText = "";
        #endregion

        #region Public Methods
        /// <summary>
        /// Clears the caller's list first, so errors must not be null. Messages are added in
        /// ValidatedProperties order, and the result is true only when none were produced.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string message = null;

            // There is no early exit: every property is checked so that all problems can be shown
            // together.
            foreach (string property in ValidatedProperties)
            {
                //Validate property
                message = GetValidationError(property);

                //if error message is there
                //return false
                if (message != null)
                {
                    errors.Add(message);
                }
            }
            if(errors.Count > 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only null fails; an empty template name passes this check.
        /// </summary>
        private string ValidateBillTemplate()
        {
            if (this.BillTemplate == null)
            {
                return StringResource.Error_Option_BillTemplate_Empty;
            }

            return null; //No error message, so valid value.
        }
        /// <summary>
        /// Only null fails, as with BillTemplate.
        /// </summary>
        private string ValidateBillPrinterName()
        {
            if (this.BillPrinterName == null)
            {
                return StringResource.Error_Option_BillPrinterName_Empty;
            }

            return null; //No error message, so valid value.
        }
        /// <summary>
        /// Only null fails, as with BillTemplate.
        /// </summary>
        private string ValidateBarcodeLabelPrinterName()
        {
            if (this.BarcodeLabelPrinterName == null)
            {
                return StringResource.Error_Option_BarcodeLabelPrinterName_Empty;
            }

            return null; //No error message, so valid value.
        }
        /// <summary>
        /// Name for tax.
        /// </summary>
        /// <returns></returns>
        private string ValidateTaxName()
        {
            // Tax name is optional, so empty passes. Otherwise its length must be 1 to 8, and
            // symbols are checked only when the length is within range, so at most one message
            // comes back. The minimum of 1 cannot fail here because empty text has already
            // returned.
            if (this.TaxName.IsEmpty())
            {
                return null; //Valid value, No message to show
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.TaxName.Length,
                                MinTaxNameLength,
                                MaxTaxNameLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    // Unlike the bill notes and the signature heading, the tax name also rejects
                    // the at sign.
                    chars.Add(GlobalUtilities.AtTheRate);
                    chars.Add(GlobalUtilities.Comma);
                    chars.Add(GlobalUtilities.Colon);
                    chars.Add(GlobalUtilities.FullStop);
                    chars.Add(GlobalUtilities.Underscore);
                    chars.Add(GlobalUtilities.Hyphan);
                    chars.Add(GlobalUtilities.BackSlash);
                    chars.Add(GlobalUtilities.ForwardSlash);
                    chars.Add(GlobalUtilities.SemiColon);
                    if (this.TaxName.ContainsSymbol(chars))
                    {
                        return StringResource.Error_Option_TaxName_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        /// <summary>
        /// Bill note part 1.
        /// </summary>
        /// <returns></returns>
        private string ValidateBillNote1()
        {
            // Optional like TaxName. When set, the note must be 1 to 128 characters, with length
            // checked before symbols.
            if (this.BillNote1.IsEmpty())
            {
                return null; //Valid value, No message to show
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.BillNote1.Length,
                                MinBillNote1Length,
                                MaxBillNote1Length
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    // Same forbidden set as TaxName minus the at sign. BillNote2, BillNote3 and
                    // SignatureHeading use this same set.
                    chars.Add(GlobalUtilities.Space);
                    chars.Add(GlobalUtilities.Comma);
                    chars.Add(GlobalUtilities.Colon);
                    chars.Add(GlobalUtilities.FullStop);
                    chars.Add(GlobalUtilities.Underscore);
                    chars.Add(GlobalUtilities.Hyphan);
                    chars.Add(GlobalUtilities.BackSlash);
                    chars.Add(GlobalUtilities.ForwardSlash);
                    chars.Add(GlobalUtilities.SemiColon);
                    if (this.BillNote1.ContainsSymbol(chars))
                    {
                        return StringResource.Error_Option_BillNote1_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        /// <summary>
        /// Bill note part 2.
        /// </summary>
        /// <returns></returns>
        private string ValidateBillNote2()
        {
            // Optional. When set, the note must be 1 to 512 characters, with length checked before
            // symbols.
            if (this.BillNote2.IsEmpty())
            {
                return null; //Valid value, No message to show
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.BillNote2.Length,
                                MinBillNote2Length,
                                MaxBillNote2Length
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);                    
                    chars.Add(GlobalUtilities.Comma);
                    chars.Add(GlobalUtilities.Colon);
                    chars.Add(GlobalUtilities.FullStop);
                    chars.Add(GlobalUtilities.Underscore);
                    chars.Add(GlobalUtilities.Hyphan);
                    chars.Add(GlobalUtilities.BackSlash);
                    chars.Add(GlobalUtilities.ForwardSlash);
                    chars.Add(GlobalUtilities.SemiColon);
                    if (this.BillNote2.ContainsSymbol(chars))
                    {
                        return StringResource.Error_Option_BillNote2_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        /// <summary>
        /// Bill note part 3.
        /// </summary>
        /// <returns></returns>
        private string ValidateBillNote3()
        {
            // Optional. When set, the note must be 1 to 64 characters, with length checked before
            // symbols.
            if (this.BillNote3.IsEmpty())
            {
                return null; //Valid value, No message to show
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.BillNote3.Length,
                                MinBillNote3Length,
                                MaxBillNote3Length
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    chars.Add(GlobalUtilities.Comma);
                    chars.Add(GlobalUtilities.Colon);
                    chars.Add(GlobalUtilities.FullStop);
                    chars.Add(GlobalUtilities.Underscore);
                    chars.Add(GlobalUtilities.Hyphan);
                    chars.Add(GlobalUtilities.BackSlash);
                    chars.Add(GlobalUtilities.ForwardSlash);
                    chars.Add(GlobalUtilities.SemiColon);
                    if (this.BillNote3.ContainsSymbol(chars))
                    {
                        return StringResource.Error_Option_BillNote3_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        /// <summary>
        /// Signature heading.
        /// </summary>
        /// <returns></returns>
        private string ValidateSignatureHeading()
        {
            // Optional. When set, the heading must be 1 to 32 characters, with length checked
            // before symbols.
            if (this.SignatureHeading.IsEmpty())
            {
                return null; //Valid value, No message to show
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.SignatureHeading.Length,
                                MinSignatureHeadingLength,
                                MaxSignatureHeadingLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    chars.Add(GlobalUtilities.Comma);
                    chars.Add(GlobalUtilities.Colon);
                    chars.Add(GlobalUtilities.FullStop);
                    chars.Add(GlobalUtilities.Underscore);
                    chars.Add(GlobalUtilities.Hyphan);
                    chars.Add(GlobalUtilities.BackSlash);
                    chars.Add(GlobalUtilities.ForwardSlash);
                    chars.Add(GlobalUtilities.SemiColon);
                    if (this.SignatureHeading.ContainsSymbol(chars))
                    {
                        return StringResource.Error_Option_SignatureHeading_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        /// <summary>
        /// No. of copies for printing of bill.
        /// </summary>
        /// <returns></returns>
        private string ValidateBillCopies()
        {
            // A failed parse is caught first, so the checks below only see a number that really
            // converted.
            if (this.BillCopies == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_Option_InvalidBillCopies;
            } //else

            if (this.BillCopiesText.IsNumeric(false, false))
            {
                // Zero and negative counts fail here with the same message as unreadable text, so
                // ValidateValue only receives positive values. They are compared against
                // MinApplicableBillCopies, which is 1.
                if (this.BillCopies > 0)
                {
                    return ValidateValue(
                        StringResource.BillCopies,
                        this.BillCopies,
                        MinApplicableBillCopies,
                        null
                        );
                } //else

                return StringResource.Error_Option_InvalidBillCopies;
            } //else

            return StringResource.Error_Option_InvalidBillCopies;
        }
        /// <summary>
        /// Left margin of barcode label page.
        /// </summary>
        /// <returns></returns>
        private string ValidateBarcodeLeftMargin()
        {
            // Same flow as ValidateBillCopies. A failed parse, non-numeric text, or a value of
            // zero or below all give the one left margin error.
            if (this.BarcodeLeftMargin == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_Option_InvalidBarcodeLeftMargin;
            } //else

            if (this.BarcodeLeftMarginText.IsNumeric(false, false))
            {

                if (this.BarcodeLeftMargin > 0)
                {
                    return ValidateValue(
                        StringResource.BarcodeLeftMargin,
                        this.BarcodeLeftMargin,
                        MinApplicableBarcodeLeftMargin,
                        null
                        );
                } //else

                return StringResource.Error_Option_InvalidBarcodeLeftMargin;
            } //else

            return StringResource.Error_Option_InvalidBarcodeLeftMargin;
        }
        /// <summary>
        /// Top margin of barcode label page.
        /// </summary>
        /// <returns></returns>
        private string ValidateBarcodeTopMargin()
        {
            // Same flow as ValidateBillCopies. A failed parse, non-numeric text, or a value of
            // zero or below all give the one top margin error.
            if (this.BarcodeTopMargin == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_Option_InvalidBarcodeTopMargin;
            } //else

            if (this.BarcodeTopMarginText.IsNumeric(false, false))
            {
                if (this.BarcodeTopMargin > 0)
                {
                    return ValidateValue(
                            StringResource.BarcodeTopMargin,
                            this.BarcodeTopMargin,
                            MinApplicableBarcodeTopMargin,
                            null
                            );
                } //else

                return StringResource.Error_Option_InvalidBarcodeTopMargin;
            } //else

            return StringResource.Error_Option_InvalidBarcodeTopMargin;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// All properties which should be validated. In order.
        /// </summary>
        static readonly string[] ValidatedProperties =
        { 
            "BillTemplate",
            "BillPrinterName",
            "BarcodeLabelPrinterName",
            "TaxName",
            "BillNote1",
            "BillNote2",
            "BillNote3",
            "SignatureHeading",
            "BillCopies",
            "BarcodeLeftMargin",
            "BarcodeTopMargin"
        };
        #endregion

        #region Protected Methods
        /// <summary>
        /// Names outside ValidatedProperties return null, so other properties never report errors.
        /// A new validated property needs both an entry in ValidatedProperties and a case below; an
        /// entry without a case also yields null. The order of the cases does not matter.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            // Only validate properties of our interest
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            // Return appropriate error string for property
            string message = null;
            switch (propertyName)
            {
                case "BillTemplate":
                    {
                        message = this.ValidateBillTemplate();
                        break;
                    }
                case "BillPrinterName":
                    {
                        message = this.ValidateBillPrinterName();
                        break;
                    }
                case "BarcodeLabelPrinterName":
                    {
                        message = this.ValidateBarcodeLabelPrinterName();
                        break;
                    }
                case "BillNote1":
                    {
                        message = this.ValidateBillNote1();
                        break;
                    }
                case "BillNote2":
                    {
                        message = this.ValidateBillNote2();
                        break;
                    }
                case "BillNote3":
                    {
                        message = this.ValidateBillNote3();
                        break;
                    }
                case "BillCopies":
                    {
                        message = this.ValidateBillCopies();
                        break;
                    }
                case "BarcodeLeftMargin":
                    {
                        message = this.ValidateBarcodeLeftMargin();
                        break;
                    }
                case "BarcodeTopMargin":
                    {
                        message = this.ValidateBarcodeTopMargin();
                        break;
                    }
                case "SignatureHeading":
                    {
                        message = this.ValidateSignatureHeading();
                        break;
                    }
                case "TaxName":
                    {
                        message = this.ValidateTaxName();
                        break;
                    }
            }
            return message;
        }
        #endregion
    }
}
