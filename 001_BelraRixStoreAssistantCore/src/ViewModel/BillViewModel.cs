/*
 * Backs a bill editing workspace: it wraps one Bill and exposes for data binding its customer
 * fields, staff choice, discount and extra charge switches and formatted totals, and it turns
 * commands into repository calls. Items enter the bill as typed or scanned item codes or through
 * an item dialog, and both paths end in one lookup that merges a repeated item into its existing
 * line. Totals are read straight from the Bill on every get rather than cached here, so each edit
 * that can move a total raises change notifications for the dependent text properties by name.
 * Saving validates the bill, writes discount, extra charge and bill, brings the stored item lines
 * in line with the ones in memory and reports one combined result; printing reads the stored bill
 * back and shows it as a report in pages of ten lines. Firm and user come from the parent view
 * model, so ParentViewModel must be one of its two supported types before any member that needs
 * them is read.
 */
namespace BelraRix.StoreAssistant.Core.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using BelraRix.StoreAssistant.Core.Command;
    using BelraRix.StoreAssistant.Core.Model;
    using BelraRix.StoreAssistant.Core.BLL;
    using BelraRix.StoreAssistant.Core.Report.DataSet;
    using BelraRix.StoreAssistant.Core.Filter;
    using BelraRix.StoreAssistant.Core.Properties;
    

    /// <summary>
    /// View model for one bill; the totals shown are computed by the wrapped Bill, and this class
    /// only formats them and announces when they may have changed.
    /// </summary>
    public class BillViewModel : WorkspaceViewModel
    {
        #region Fields
       
        /// <summary>
        /// Each command is created on the first read of its property and the same instance is
        /// returned afterwards.
        /// </summary>
        RelayCommand _saveCommand;
        RelayCommand _printCommand;
        RelayCommand _saveAndPrintCommand;
        RelayCommand _addItemCommand;
        RelayCommand _removeItemCommand;        
        RelayCommand _showincentivesCommand;

        /// <summary>
        /// Staff choices for the current firm; UpdateStaffList replaces this collection with a new
        /// instance rather than refilling it.
        /// </summary>
        ObservableCollection<Staff> _staffs = new ObservableCollection<Staff>();
        /// <summary>
        /// The bill being edited; it is the caller's object, not a copy, so every setter here
        /// changes the caller's Bill directly.
        /// </summary>
        Bill _bill;
        /// <summary>
        /// Gives access to every repository used here; OnDispose disposes it, so it must outlive
        /// every call made through this view model.
        /// </summary>
        readonly RepositoryManager _repositoryManager;

        private BillItemDetail _selectedBillItemDetail;
        /// <summary>
        /// Date that Reset puts on a fresh bill: set to the current time at construction and to the
        /// stored bill's date after each new bill is saved, so consecutive new bills keep the same
        /// date.
        /// </summary>
        private DateTime _lastUsedBillDate;

        private string _enteredItemCode = string.Empty;
        /// <summary>
        /// Exposed for binding only; Reset sets it true after clearing the form.
        /// </summary>
        private bool _getReadyToAcceptItemCodesThroughBarcode;

        private string _notificationText = string.Empty;

        /// <summary>
        /// Fallback texts returned only when the bill has no Discount or ExtraCharge object; the
        /// text setters write to them while the matching option is switched off.
        /// </summary>
        private string _flatDiscountAmountText = "0.00";
        private string _grossDiscountRateText = "0.00";
        
        private string _flatExtraChargeAmountText = "0.00";
        private string _grossExtraChargeRateText = "0.00";

       

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments are required; the bill reference is kept as it is, and the repository
        /// manager becomes owned by this view model through OnDispose.
        /// </summary>
        public BillViewModel(ref Bill bill, RepositoryManager repositoryManager)                        
        {
            if (bill == null)
            {
                throw new ArgumentNullException("bill");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            
            this._bill = bill;

            // Records each line's quantity as loaded, so the line keeps a baseline that an edited
            // quantity can later be compared against.
            for (int i = 0; i < _bill.BillItemDetails.Count; i++)
            {
                this._bill.BillItemDetails[i].OriginalQuantity = bill.BillItemDetails[i].Quantity; // for - v3.5.0 - OR-1013
            }

            this._repositoryManager = repositoryManager;
            this._lastUsedBillDate = DateTime.Now;
        }

        #endregion              

        #region Public Properties

        /// <summary>
        /// Fixed length bounds for the text fields, exposed for the view's input limits; a minimum
        /// of 0 means the field may be left empty.
        /// </summary>
        public int MinCustomerNameLength
        {
            get
            {
                return 0;
            }
        }

        public int MaxCustomerNameLength
        {
            get
            {
                return 64;
            }
        }

        public int MinCustomerPhoneLength
        {
            get
            {
                return 0;
            }
        }

        public int MaxCustomerPhoneLength
        {
            get
            {
                return 16;
            }
        }

        public int MinCustomerAddressLength
        {
            get
            {
                return 0;
            }
        }

        public int MaxCustomerAddressLength
        {
            get
            {
                return 256;
            }
        }

        public int MinNotesLength
        {
            get
            {
                return 0;
            }
        }

        public int MaxNotesLength
        {
            get
            {
                return 256;
            }
        }

        /// <summary>
        /// The bill date text runs from 8 to 10 characters, the span from a day and a month of one
        /// digit each to both written with two digits beside a four-digit year.
        /// </summary>
        public int MinBillDateTextLength
        {
            get
            {
                return 8;
            }
        }

        public int MaxBillDateTextLength
        {
            get
            {
                return 10;
            }
        }      

        /// <summary>
        /// The setter swaps the wrapped bill without raising any notification, so bindings keep
        /// showing the old values until something such as Reset announces them again.
        /// </summary>
        public Bill Bill
        {
            get
            {
                return _bill;
            }
            set
            {
                _bill = value;
            }
        }

        /// <summary>
        /// Empty when the parent's firm is null; an unsupported parent type throws from CurrentFirm
        /// instead of reaching this fallback.
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                string currencySymbol = string.Empty;
                if (this.CurrentFirm != null) 
                {
                    currencySymbol = this.CurrentFirm.CurrencySymbol;
                }
                return currencySymbol;
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Dispatch goes by the exact runtime type name, so a subclass of either parent
                // type does not match and falls through to the exception below.
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MainWndViewModel":
                        {
                            return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                        }
                    case "BillListViewModel":
                        {
                            return ((BillListViewModel)ParentViewModel).CurrentFirm;
                        }
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        public User CurrentUser
        {
            get
            {
                // Same dispatch as CurrentFirm: only the two named parent types are served, any
                // other throws ArgumentNullException.
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MainWndViewModel":
                        {
                            return ((MainWndViewModel)ParentViewModel).CurrentUser;
                        }
                    case "BillListViewModel":
                        {
                            return ((BillListViewModel)ParentViewModel).CurrentUser;
                        }
                }
                throw new ArgumentNullException("CurrentUser");
            }
        }

        public string TitleName
        {
            get
            {
                // IsNewBill queries the repository on each read, so the title switches from the
                // new-bill label to the number as soon as the bill is stored.
                if (this.IsNewBill)
                {
                    return StringResource.Bill + GlobalUtilities.Space +
                            GlobalUtilities.Arrow + GlobalUtilities.Space + StringResource.New;                        
                }
                else
                {
                    return StringResource.Bill + GlobalUtilities.Space + 
                            GlobalUtilities.Arrow + GlobalUtilities.Space + _bill.BillNumber;                        
                }
            }
        }

        public string BillNumberText
        {
            get
            {               
                // The prefix depends on the user's last working mode: BSIHidden when it equals
                // WorkingModeAdvance, BSIRegular for any other mode; without a user the text is
                // empty.
                if (this.CurrentUser != null)
                {
                    if (this.CurrentUser.LastUsedWorkingMode.Equals(StringResource.WorkingModeAdvance))
                    {
                        return this.CurrentFirm.BSIHidden + GlobalUtilities.Space + _bill.BillNumber.ToString();                        
                    }
                    else
                    {
                        return this.CurrentFirm.BSIRegular + GlobalUtilities.Space + _bill.BillNumber.ToString();                                              
                    }
                }
                return string.Empty;
            }
        }

        public string BillDateText
        {
            get
            {
                return _bill.BillDateText;
            }
            set
            {
                // The comparison uses the untrimmed value, so text that differs only by
                // surrounding spaces still counts as a change, is stored trimmed and raises the
                // notification.
                if (value != _bill.BillDateText)
                {
                    _bill.BillDateText = value.Trim();
                    base.OnPropertyChanged("BillDateText");
                }
            }
        }                
        
        public string CustomerName
        {
            get
            {
                return _bill.CustomerName;
            }
            set
            {
                if (value != _bill.CustomerName)
                {
                    // Trim is called on value, so the setter expects a non-null string; the stored
                    // name never keeps leading or trailing spaces.
                    _bill.CustomerName = value.Trim();
                    base.OnPropertyChanged("CustomerName");
                }
            }
        }
        
        public string Notes
        {
            get
            {
                return _bill.Notes;
            }
            set
            {
                if (value != _bill.Notes)
                {
                    // Unlike the customer fields, notes are stored exactly as typed, with leading
                    // and trailing spaces kept.
                    _bill.Notes = value;
                    base.OnPropertyChanged("Notes");
                }
            }
        }

        public string CustomerAddress
        {
            get
            {
                return _bill.CustomerAddress;
            }
            set
            {
                if (value != _bill.CustomerAddress)
                {
                    _bill.CustomerAddress = value.Trim();
                    base.OnPropertyChanged("CustomerAddress");
                }
            }
        }
        public string CustomerPhone
        {
            get
            {
                return _bill.CustomerPhone;
            }
            set
            {
                if (value != _bill.CustomerPhone)
                {
                    // Trimmed like the other customer fields before it reaches the bill.
                    _bill.CustomerPhone = value.Trim();
                    base.OnPropertyChanged("CustomerPhone");
                }
            }
        }

        public DateTime? CreationDateTime
        {
            get
            {
                // A bill without a positive id has not been stored yet, so no creation time is
                // shown rather than a default date.
                if (_bill.BillId > 0)
                {
                    return _bill.CreationDateTime;
                }
                return null;
            }
        }        

        public DateTime? EditionDateTime
        {
            get
            {
                // Same rule as CreationDateTime: null until the bill has a positive id.
                if (_bill.BillId > 0)
                {
                    return _bill.EditionDateTime;
                }
                return null;
            }
        }

        public Staff SelectedStaff
        {
            get
            {
                return _bill.Staff;
            }
            set
            {
                // Staff and StaffId are kept in step here: a null staff sets the id to 0. Both
                // properties are announced so either kind of binding refreshes.
                _bill.Staff = value;                
                if (value != null)
                {
                    _bill.StaffId = value.StaffId;
                }
                else
                {
                    _bill.StaffId = 0;
                }
                
                OnPropertyChanged("SelectedStaff");                               
                OnPropertyChanged("SelectedStaffId");
            }
        }       

        /// <summary>
        /// The id of the bill's staff, for a staff list whose items are other instances of the
        /// same staff; setting it selects the staff of that id from StaffList.
        /// </summary>
        public long SelectedStaffId
        {
            get
            {
                return _bill.StaffId;
            }
            set
            {
                // An id missing from the list gives null, which the SelectedStaff setter turns
                // into StaffId 0.
                this.SelectedStaff = _staffs.Where(s => s.StaffId == value).FirstOrDefault();
            }
        }

        public ObservableCollection<Staff> StaffList
        {
            get
            {
                return _staffs;
            }
            set
            {
                // Assigning a new list does not change the selected staff; SelectedStaffId may
                // then point at an id the new list lacks.
                _staffs = value;
                base.OnPropertyChanged("StaffList");
            }
        }               

        public List<TaxCalculation> TaxCalculationList
        {
            get
            {
                // Read from the bill on every get; item changes raise this name so the view
                // re-reads it.
                return _bill.TaxCalculation;
            }
        }
        
        public bool IsDiscounted
        {
            get
            {
                // The flat and gross getters below also require IsGiven, so they turn false
                // together with this switch.
                return (bool)_bill.Discount.IsGiven;
            }
            set
            {
                if (this.IsDiscounted != value)
                {
                    // IsGiven is cleared before the text setters run, so those setters take their
                    // not-given branch: they refresh the bindings but leave the amounts stored in
                    // the Discount as they are.
                    _bill.Discount.IsGiven = value;

                    if (value == false)
                    {
                        this._flatExtraChargeAmountText = "";
                        this._grossExtraChargeRateText = "";
                        
                        this.FlatDiscountAmountText = "";
                        this.GrossDiscountRateText = "";
                    }

                    base.OnPropertyChanged("IsDiscounted");
                    base.OnPropertyChanged("IsDiscountFlat");
                    base.OnPropertyChanged("IsDiscountGross");
                }
            }
        }

        public bool IsDiscountFlat
        {
            get
            {
                // Reads false whenever no discount is given, whatever IsFlat holds.
                return (bool)_bill.Discount.IsGiven && (bool)_bill.Discount.IsFlat;
            }
            set
            {
                // Turning flat off clears its amount text even when the flag is already off.
                if (value == false)
                {
                    this.FlatDiscountAmountText = string.Empty;
                }
                // Flat and gross are kept opposite by setting the other to the negation. The
                // exchange ends on the second call: setting flat true while gross is on sets
                // IsFlat, the gross setter clears its rate text and sets IsGross false, then sets
                // flat true again, which now equals the getter and does nothing.
                if (this.IsDiscountFlat != value)
                {
                    _bill.Discount.IsFlat = value;
                    this.IsDiscountGross = !(value);               
                    base.OnPropertyChanged("IsDiscountFlat");
                    base.OnPropertyChanged("IsDiscountGross");
                    base.OnPropertyChanged("DiscountText");
                    base.OnPropertyChanged("RoundOffText");
                    this.OnPropertyChanged("NetTotalText");                    
                }
            }
        }
        public bool IsDiscountGross
        {
            get
            {
                // Mirror of IsDiscountFlat: false whenever no discount is given.
                return (bool)_bill.Discount.IsGiven && (bool)_bill.Discount.IsGross;
            }
            set
            {
                if (value == false)
                {
                    this.GrossDiscountRateText = string.Empty;
                }
                if (this.IsDiscountGross != value)
                {
                    _bill.Discount.IsGross = value;
                    this.IsDiscountFlat = !(value);
                    base.OnPropertyChanged("IsDiscountGross");
                    base.OnPropertyChanged("IsDiscountFlat");
                    base.OnPropertyChanged("DiscountText");
                    base.OnPropertyChanged("RoundOffText");
                    this.OnPropertyChanged("NetTotalText");
                }
            }
        }

        public string FlatDiscountAmountText
        {
            get
            {
                // The fallback field is used only when the bill has no Discount at all; otherwise
                // the Discount's own text is shown.
                if (_bill.Discount == null)
                {
                    return string.Format("{0:F2}", _flatDiscountAmountText);
                }
                return _bill.Discount.FlatAmountText;                
            }
            set
            {
                // The value reaches the Discount only while a discount is given; with the discount
                // off, only the fallback is reset to 0.00 and the bindings are refreshed.
                if (_bill.Discount.IsGiven == true)
                {
                    // An unchanged value returns before any notification; a new one also refreshes
                    // the discount, round-off and net totals that the bill derives from it.
                    if (value == _bill.Discount.FlatAmountText)
                    {
                        return;
                    }
                    _bill.Discount.FlatAmountText = value;                                                
                }
                else
                {
                    _flatDiscountAmountText = "0.00";
                }

                base.OnPropertyChanged("FlatDiscountAmountText");
                base.OnPropertyChanged("DiscountText");
                base.OnPropertyChanged("RoundOffText");
                this.OnPropertyChanged("NetTotalText"); 
            }
        }
        public string GrossDiscountRateText
        {
            get
            {
                if (_bill.Discount == null)
                {
                    return string.Format("{0:F2}", _grossDiscountRateText);
                }
                return _bill.Discount.GrossRateText;                
            }
            set
            {
                // Same pattern as the flat amount, but with the discount off the fallback is set
                // to an empty string rather than 0.00.
                if (_bill.Discount.IsGiven == true)
                {
                    if (value == _bill.Discount.GrossRateText)
                    {
                        return;
                    }
                    _bill.Discount.GrossRateText = value;                        
                }
                else
                {
                    _grossDiscountRateText = "";
                }

                base.OnPropertyChanged("GrossDiscountRateText");
                base.OnPropertyChanged("DiscountText");                
                base.OnPropertyChanged("RoundOffText");
                this.OnPropertyChanged("NetTotalText"); 
            }
        }

        public bool IsExtraCharged
        {
            get
            {
                return (bool)_bill.ExtraCharge.IsTaken;
            }
            set
            {
                if (this.IsExtraCharged != value)
                {
                    // Same switching rules as IsDiscounted, applied to the ExtraCharge: IsTaken is
                    // cleared before the text setters run, so they only reset fallbacks and
                    // refresh bindings.
                    _bill.ExtraCharge.IsTaken = value;

                    if (value == false)
                    {
                        this._flatExtraChargeAmountText = "";
                        this._grossExtraChargeRateText = "";
                                                
                        this.FlatExtraChargeAmountText = "";
                        this.GrossExtraChargeRateText = "";
                    }

                    base.OnPropertyChanged("IsExtraCharged");
                    base.OnPropertyChanged("IsExtraChargeFlat");
                    base.OnPropertyChanged("IsExtraChargeGross");
                }
            }
        }

        public bool IsExtraChargeFlat
        {
            get
            {
                // Reads false whenever no extra charge is taken, whatever IsFlat holds.
                return (bool)_bill.ExtraCharge.IsTaken && (bool)_bill.ExtraCharge.IsFlat;
            }
            set
            {
                if (value == false)
                {
                    this.FlatExtraChargeAmountText = string.Empty;
                }
                // Kept opposite to IsExtraChargeGross by the same two-call exchange as the
                // discount flags; the second call finds the getter already equal and stops.
                if (this.IsExtraChargeFlat != value)
                {
                    _bill.ExtraCharge.IsFlat = value;
                    this.IsExtraChargeGross = !(value);                    
                    base.OnPropertyChanged("IsExtraChargeFlat");
                    base.OnPropertyChanged("IsExtraChargeGross");
                    base.OnPropertyChanged("ExtraChargeText");
                    base.OnPropertyChanged("RoundOffText");
                    base.OnPropertyChanged("NetTotalText"); 
                }
            }
        }
        public bool IsExtraChargeGross
        {
            get
            {
                return (bool)_bill.ExtraCharge.IsTaken && (bool)_bill.ExtraCharge.IsGross;
            }
            set
            {
                if (value == false)
                {
                    this.GrossExtraChargeRateText = string.Empty;
                }
                // Mirror of IsExtraChargeFlat, ending the exchange the same way.
                if (this.IsExtraChargeGross != value)
                {
                    _bill.ExtraCharge.IsGross = value;
                    this.IsExtraChargeFlat = !(value);
                    base.OnPropertyChanged("IsExtraChargeGross");
                    base.OnPropertyChanged("IsExtraChargeFlat");
                    base.OnPropertyChanged("ExtraChargeText");
                    base.OnPropertyChanged("RoundOffText");
                    base.OnPropertyChanged("NetTotalText"); 
                }
            }
        }

        public string FlatExtraChargeAmountText
        {
            get
            {
                if (_bill.ExtraCharge == null)
                {
                    return string.Format("{0:F2}", _flatExtraChargeAmountText);
                }
                return _bill.ExtraCharge.FlatAmountText;
            }
            set
            {
                // Writes into the ExtraCharge only while it is taken; otherwise only the fallback
                // is reset to 0.00. An equal value returns without any notification.
                if (_bill.ExtraCharge.IsTaken == true)
                {
                    if (value == _bill.ExtraCharge.FlatAmountText)
                    {
                        return;
                    }
                    _bill.ExtraCharge.FlatAmountText = value;                                                
                }
                else
                {
                    _flatExtraChargeAmountText = "0.00";
                }

                base.OnPropertyChanged("FlatExtraChargeAmountText");
                base.OnPropertyChanged("ExtraChargeText");
                base.OnPropertyChanged("RoundOffText");
                this.OnPropertyChanged("NetTotalText");
            }
        }
        public string GrossExtraChargeRateText
        {
            get
            {
                if (_bill.ExtraCharge == null)
                {
                    return string.Format("{0:F2}", _grossExtraChargeRateText);
                }
                return _bill.ExtraCharge.GrossRateText;
            }
            set
            {
                // Same rules as the flat extra charge amount, for the rate text.
                if (_bill.ExtraCharge.IsTaken == true)
                {
                    if (value == _bill.ExtraCharge.GrossRateText)
                    {
                        return;
                    }
                    _bill.ExtraCharge.GrossRateText = value;                        
                } 
                else
                {
                    _grossExtraChargeRateText = "0.00";
                }

                base.OnPropertyChanged("GrossExtraChargeRateText");
                base.OnPropertyChanged("ExtraChargeText");
                base.OnPropertyChanged("RoundOffText");
                this.OnPropertyChanged("NetTotalText");
            }
        }
        
        public string EnteredItemCode
        {
            get
            {
                return _enteredItemCode;
            }
            set
            {
                // An unchanged code returns without a notification.
                if (_enteredItemCode == value)
                {
                    return;
                }

                _enteredItemCode = value;
                OnPropertyChanged("EnteredItemCode");
            }
        }

        public string NotificationText
        {
            get
            {
                return _notificationText;
            }
            set
            {
                // Raises on every set, even for an unchanged value, so repeating the same message
                // still refreshes the view.
                _notificationText = value;
                OnPropertyChanged("NotificationText");
            }
        }
        
        // Added For Version 3.4.0
        public string GrossTotalText
        {
            // Totals are formatted with two decimals, so 1234.5 becomes 1234.50; the decimal
            // separator follows the current culture, as string.Format is called without a format
            // provider.
            get
            {
                return string.Format("{0:F2}", _bill.GrossTotal);                
            }            
        }

        // Added For Version 3.4.0
        public string TaxSummery
        {
            get
            {
                // Read from the bill on each get, with no formatting applied here.
                return _bill.TaxSummery;
            }
        }

        public string DiscountText
        {
            get
            {
                // Like every total text here, this reads the bill's computed value on each get;
                // nothing is cached, which is why edits raise these names explicitly.
                return string.Format("{0:F2}", _bill.TotalDiscount);                
            }
        }

        public string ExtraChargeText
        {
            get
            { 
                return string.Format("{0:F2}", _bill.TotalExtraCharge);                
            }
        }

        public string RoundOffText
        {
            get
            { 
                return string.Format("{0:F2}", _bill.RoundOff);                
            }
        }

        public string NetTotalText
        {
            get
            { 
                return  string.Format("{0:F2}", _bill.NetTotal);                
            }
        }
        public string TotalTaxText 
        {
            get
            {                
                return string.Format("{0:F2}" , _bill.TotalTax);                
            }
        }
        public string TotalTaxableAmountText
        {
            get
            {
                return string.Format("{0:F2}", _bill.TotalTaxableAmount);
            }
        }
        public string NetTotalInWords
        {
            get
            {
                // Spells the net total digit by digit between three AsterikChar marks on each
                // side. For a NetTotalText of 12.50 the result is the opening marks and a space,
                // the ToWord texts of 1 and 2, the Dot text, the ToWord texts of 5 and 0, each
                // followed by a space, and then the closing marks.
                string ntiw = string.Empty;
                ntiw = ntiw + GlobalUtilities.AsterikChar + GlobalUtilities.AsterikChar + GlobalUtilities.AsterikChar + GlobalUtilities.Space;
                foreach (char character in this.NetTotalText)
                {
                    // Char.IsDigit also accepts digits from other scripts, which Convert.ToByte
                    // rejects; such a failure is reported and that digit is left out of the text.
                    // Characters other than digits and '.' are skipped without a trace.
                    if (Char.IsDigit(character))
                    {
                        try
                        {
                            byte numericDigit = Convert.ToByte(character.ToString());
                            ntiw = ntiw + numericDigit.ToWord() + GlobalUtilities.Space;
                        }
                        catch (Exception convertException)
                        {
                            convertException.ReportException(convertException.Message);
                        }
                    } 
                    else if (character.Equals('.'))
                    {
                        ntiw = ntiw + StringResource.Dot + GlobalUtilities.Space;
                    }
                }
                ntiw = ntiw + GlobalUtilities.AsterikChar + GlobalUtilities.AsterikChar + GlobalUtilities.AsterikChar;
                return ntiw;
            }
        }

        public bool GetReadyToAcceptItemCodesThroughBarcode
        {
            get
            {
                return _getReadyToAcceptItemCodesThroughBarcode;
            }
            set
            {
                _getReadyToAcceptItemCodesThroughBarcode = value;
                OnPropertyChanged("GetReadyToAcceptItemCodesThroughBarcode");
            }
        }
        
        #endregion       

        #region Commands        

        public ICommand SaveCommand 
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Closes the workspace only after a successful save.
                    _saveCommand = new RelayCommand(param => this.SaveBill());
                }
                return _saveCommand;
            }
        }        

        public ICommand SaveAndPrintCommand 
        {
            get
            {
                if (_saveAndPrintCommand == null)
                {
                    // Prints only when the save succeeds, so the printout matches what was just
                    // stored.
                    _saveAndPrintCommand = new RelayCommand(param => this.SaveAndPrint());                    
                }
                return _saveAndPrintCommand;
            }
        }
        
        public ICommand PrintCommand 
        {
            get
            {
                if (_printCommand == null)
                {
                    // Print reloads the bill by id, so this prints the stored state, not unsaved
                    // edits on screen.
                    _printCommand = new RelayCommand(param => this.Print());                    
                }
                return _printCommand;
            }
        }        

        public ICommand AddItemCommand 
        {
            get
            {
                if (_addItemCommand == null)
                {
                    // CanAddItem returns true, so the command is never disabled by its predicate.
                    _addItemCommand = new RelayCommand(param => this.AddItem(), param => this.CanAddItem());
                }
                return _addItemCommand;
            }
        }
             
        public ICommand RemoveItemCommand 
        {
            get
            {
                if (_removeItemCommand == null)
                {
                    // The command parameter is cast to IList, so the view must pass the selected
                    // rows as a list of BillItemDetail.
                    _removeItemCommand = new RelayCommand(param => this.RemoveItem((System.Collections.IList)param), param => this.CanRemoveItem());
                }
                return _removeItemCommand;
            }
        }        
        #endregion

        #region State Fields      

        public List<BillItemDetail> BillItemDetailList
        {
            get
            {
                // A new list is built on every read, holding only lines whose IsConsiderable is
                // true; counts taken from it, as in AddItem, leave the other lines out, while Save
                // and RemoveItem work on all of BillItemDetails.
                ObservableCollection<BillItemDetail> consideredBillItems = new ObservableCollection<BillItemDetail>();
                foreach (BillItemDetail billItemDetail in _bill.BillItemDetails)
                {
                    if (billItemDetail.IsConsiderable == true)                    
                    {
                        consideredBillItems.Add(billItemDetail);
                    }
                }               
                return consideredBillItems.ToList<BillItemDetail>();
            }            
        }

        public BillItemDetail SelectedBillItemDetail
        {
            get
            {
                return _selectedBillItemDetail;
            }
            set
            {               
                // Raises on every set; OnItemCodeEntered sets it to the line it has just added or
                // merged.
                this._selectedBillItemDetail = value;
                OnPropertyChanged("SelectedBillItemDetail");
            }
        }

        #endregion

        #region Command Methods
        
        public void SaveBill()
        {
            // The workspace is closed only when every save step has succeeded; on failure it stays
            // open with the error shown.
            if (this.Save())
            {
                this.CloseCommand.Execute(null);
            }
        }

        public bool Save() 
        {
            // Returns true only when validation finds no error and every repository step reports
            // success. Validation gathers messages from the bill, each line, and the discount or
            // extra charge while they are active. Writing then runs in this order: discount and
            // extra charge, the bill, line additions or updates, then deletion of stored lines no
            // longer in memory. A failed write shows one generic message; earlier writes are not
            // undone here.
            List<string> errors = new List<string>();
            bool isBillSaved = false;
            bool isBillSavedInStepOne = false;
            // The step flags start true and keep only the first failure: once a flag is false,
            // later calls in that step still run but their results are ignored.
            bool isBillItemDetailSavedInStepTwo = true;
            bool isBillItemDetailDeletedInStepThree = true;
            bool isDiscountSaved = true;
            bool isExtraChargeSaved = true;

            this._bill.IsValid(ref errors);

            if (this._bill.BillItemDetails.Count > 0)
            {
                foreach (BillItemDetail bid in this._bill.BillItemDetails)            
                {
                    bid.IsValid(ref errors);
                }
            }
            else
            {
                // A bill without items cannot carry a discount or an extra charge; for a new bill
                // an empty item list is also an error, while a stored bill may be saved empty.
                this._bill.Discount.IsGiven = false;
                this._bill.ExtraCharge.IsTaken = false;
                if (this.IsNewBill)
                {
                    errors.Add(StringResource.Error_Bill_NoItemFound);
                }
            }

            if (this._bill.Discount.IsGiven == true)
            {
                this._bill.Discount.IsValid(ref errors);
            }
            if (this._bill.ExtraCharge.IsTaken == true)
            {
                this._bill.ExtraCharge.IsValid(ref errors);
            }

            if (errors.Count == 0)                
            {
                if (IsNewBill)  
                {
                    // AddDiscount takes the Discount by ref; the bill then gets a fresh copy of it
                    // and reads DiscountId from that copy, so the bill's id matches whatever the
                    // stored Discount carries after the add.
                    Discount itemDiscount = this._bill.Discount;                    
                    isDiscountSaved = _repositoryManager.DiscountRepository.AddDiscount(ref itemDiscount);
                    Discount defaultDiscount = new Discount();
                    defaultDiscount.CloneFrom(ref itemDiscount);
                    this._bill.Discount = defaultDiscount;
                    this._bill.DiscountId = defaultDiscount.DiscountId;

                    // Same add, copy and id pattern as the discount, for the extra charge.
                    ExtraCharge itemExtraCharge = this._bill.ExtraCharge;                                        
                    isExtraChargeSaved = _repositoryManager.ExtraChargeRepository.AddExtraCharge(ref itemExtraCharge);
                    ExtraCharge defaultExtraCharge = new ExtraCharge();
                    defaultExtraCharge.CloneFrom(ref itemExtraCharge);
                    this._bill.ExtraCharge = defaultExtraCharge;
                    this._bill.ExtraChargeId = defaultExtraCharge.ExtraChargeId;

                    // The number is fetched again just before adding and replaces the one held
                    // whenever they differ. This cast requires the parent to be MainWndViewModel
                    // when a new bill is saved.
                    long billNumber = _repositoryManager.BillRepository.GetNextBillNumber(((MainWndViewModel)ParentViewModel).CurrentFirm);
                    if (billNumber != this._bill.BillNumber)
                    {
                        this._bill.BillNumber = billNumber;
                    }

                    // AddBill takes the field by ref, so the bill may come back carrying its
                    // stored BillId, which the line steps below rely on.
                    isBillSavedInStepOne = _repositoryManager.BillRepository.AddBill(ref this._bill);
                    // Remembered for Reset, so the next new bill starts on this date.
                    this._lastUsedBillDate = this._bill.BillDate;
                }
                else
                {
                    isDiscountSaved = _repositoryManager.DiscountRepository.UpdateDiscount(this._bill.Discount);
                    isExtraChargeSaved = _repositoryManager.ExtraChargeRepository.UpdateExtraCharge(this._bill.ExtraCharge);                                        
                    isBillSavedInStepOne = _repositoryManager.BillRepository.UpdateBill(this._bill);                    
                }

                if (isBillSavedInStepOne)
                {
                    // Step two: each in-memory line is matched against the stored lines with
                    // BillItemDetail.Equals. Single throws when none or several match, and either
                    // case counts as no match, so that line is added as new.
                    Bill bill = _repositoryManager.BillRepository.GetBill(this._bill.BillId);
                    BillItemDetail billItemDetail_InDB = null;
                    foreach (BillItemDetail billItemDetail in this._bill.BillItemDetails)
                    {
                        try
                        {
                            billItemDetail_InDB = bill.BillItemDetails.Where(b => b.Equals(billItemDetail)).Single();
                        }
                        catch (Exception)
                        {
                            billItemDetail_InDB = null;
                        }
                        if (billItemDetail_InDB != null)
                        {                            
                            // Only quantity and selling price are copied onto the stored line; its
                            // other stored fields stay as they are.
                            billItemDetail_InDB.Quantity = billItemDetail.Quantity;
                            billItemDetail_InDB.SellingPrice = billItemDetail.SellingPrice;

                            if ((bool)isBillItemDetailSavedInStepTwo)
                            {
                                isBillItemDetailSavedInStepTwo = _repositoryManager.BillItemDetailRepository.UpdateBillItemDetail(billItemDetail_InDB);
                            }
                            else
                            {
                                _repositoryManager.BillItemDetailRepository.UpdateBillItemDetail(billItemDetail_InDB);
                            }
                        }
                        else
                        {
                            // A copy of the in-memory line is stored, tied to this bill's id.
                            BillItemDetail billItemDetail_ToBeSaved = billItemDetail;

                            BillItemDetail defaultBillItemDetail = new BillItemDetail();
                            defaultBillItemDetail.CloneFrom(ref billItemDetail_ToBeSaved);

                            defaultBillItemDetail.BillId = this._bill.BillId;

                            if ((bool)isBillItemDetailSavedInStepTwo)
                            {                                
                                isBillItemDetailSavedInStepTwo = _repositoryManager.BillItemDetailRepository.AddBillItemDetail(ref defaultBillItemDetail);                                                    
                            }
                            else
                            {
                                _repositoryManager.BillItemDetailRepository.AddBillItemDetail(ref defaultBillItemDetail);                                                    
                            }                            
                        }

                        // Version 3.4.0
                        ItemVarietyDistributionDetail itemVarietyDistributionDetail_Updatable;
                        // For every line, whether added or updated, the item's distribution detail
                        // is read back and written again; a record that is not found is skipped.
                        itemVarietyDistributionDetail_Updatable = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetail(billItemDetail.ItemVarietyDistributionDetailId);
                        if (itemVarietyDistributionDetail_Updatable != null)
                        {
                            _repositoryManager.ItemVarietyDistributionDetailRepository.UpdateItemVarietyDistributionDetail(itemVarietyDistributionDetail_Updatable);
                        }
                        // Version 3.4.0
                    }
                }

                // Step three runs whenever validation passed, even if the bill write failed; it
                // finds nothing to delete when no stored bill is found.
                Bill bill_InDb = _repositoryManager.BillRepository.GetBill(this._bill.BillId);
                if (bill_InDb != null)
                {
                    BillItemDetail billItemDetail_InDb_2 = null;
                    foreach (BillItemDetail billItemDetail in bill_InDb.BillItemDetails)
                    {
                        try
                        {
                            // The match goes the other way here: each stored line is looked up
                            // among the in-memory lines, and no single match means it left the
                            // bill in memory, for example through RemoveItem.
                            billItemDetail_InDb_2 = this._bill.BillItemDetails.Where(b => b.Equals(billItemDetail)).Single();
                        }
                        catch (Exception)
                        {
                            billItemDetail_InDb_2 = null;
                        }
                        if (billItemDetail_InDb_2 == null)
                        {
                            if ((bool)isBillItemDetailDeletedInStepThree)
                            {
                                // Deletion uses the same first-failure rule as step two.
                                isBillItemDetailDeletedInStepThree = _repositoryManager.BillItemDetailRepository.DeleteBillItemDetail(billItemDetail);
                            }
                            else
                            {
                                _repositoryManager.BillItemDetailRepository.DeleteBillItemDetail(billItemDetail);
                            }
                        }
                    }
                }

                // All five flags must hold; StateChanged is set only on full success.
                if (isBillSavedInStepOne == true &&
                    isBillItemDetailSavedInStepTwo != false &&
                    isBillItemDetailDeletedInStepThree != false &&
                    isDiscountSaved != false &&
                    isExtraChargeSaved != false)
                {
                    isBillSaved = true;
                    StateChanged = true;
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_BillViewModel_CannotSave, StringResource.Close);
                }
            }
            else 
            {
                string errorDescription = "";
                // All validation messages are joined into one text and shown together in a single
                // error box.
                errorDescription = GlobalUtilities.CreateSingleString(errors);
               
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_BillViewModel_CannotSave, StringResource.Error_Errors, errorDescription, StringResource.Close);                
            }
            return isBillSaved;
        }

        public void SaveAndPrint()
        {
            if (this.Save())
            {
                this.Print();
            }
        }       

        public void Print()
        {            
            // Builds one report data set per page of up to ten lines and shows each through
            // NavigationActions with the page counter, the page total and the configured copy
            // count. A bill that cannot be read back prints nothing.
            Bill printBill = _repositoryManager.BillRepository.GetBill(this._bill.BillId);
            if (printBill != null)
            {
                // in Report Serial number per printed bill list is starts by 1, viz: CurrentBillItemSerialNumber = 1 from startings
                int CurrentBillItemSerialNumber = 1;

                // for iterations of printing variable papers per bill, viz: Original Copy, Duplicate Copy
                int CurrentBillPrintCounter = 1;

                // for items per printed bill
                int TotalReportItemsPerPage = 10;

                // per printed bill item list count
                int TotalReportPages = 1;
                // Pages round up: 23 lines give 23 / 10 = 2 plus one for the remainder of 3, so 3
                // pages; with no lines the total stays 1.
                if (printBill.BillItemDetails.Count > 0)
                {
                    TotalReportPages = printBill.BillItemDetails.Count / TotalReportItemsPerPage;
                    if ((printBill.BillItemDetails.Count % TotalReportItemsPerPage) > 0)
                    {
                        TotalReportPages++;
                    }                    
                }
                // As a do-while, the loop shows at least one page, so a bill with no lines still
                // gives one report with no item rows. The serial number carries over between
                // pages, so the second page starts at 11.
                do
                {
                    // Instantiating Report Data Set
                    StoreAssistantDataSet storeAssistantDataSet =  new StoreAssistantDataSet();
                    
                    // A second copy of the stored bill whose item list is emptied and then
                    // refilled with only this page's lines; the tax rows below are taken from this
                    // copy.
                    Bill billPerReport = _repositoryManager.BillRepository.GetBill(printBill.BillId);
                    if (billPerReport != null)
                    {
                        billPerReport.BillItemDetails.Clear();
                    }
                    
                    // preparing Bill ReceiptCartBillItemDetail List for a certain page                    
                    for (int billItemPerPageCounter = 1; billItemPerPageCounter <= TotalReportItemsPerPage; billItemPerPageCounter++)
                    {
                        // Guards the last page: once the serial number passes the line count, the
                        // remaining slots stay empty, so the third page of 23 lines fills serials
                        // 21 to 23 only.
                        if (CurrentBillItemSerialNumber > 0 && CurrentBillItemSerialNumber <= printBill.BillItemDetails.Count)
                        {
                            BillItemDetail billItemDetailPerItem = new BillItemDetail();
                            // The stored list is indexed from 0 while serial numbers start at 1,
                            // hence the minus one.
                            billItemDetailPerItem = printBill.BillItemDetails[CurrentBillItemSerialNumber - 1];

                            System.Data.DataRow billItemDetailsRow = storeAssistantDataSet.Tables["BillItemDetails"].NewRow();
                            billItemDetailsRow["SerialNumber"] = CurrentBillItemSerialNumber;
                            // The description shows the distribution detail id between pairs of
                            // Asterik marks, two spaces, then the line's own description; the same
                            // id fills the item code column.
                            string itemDescription = GlobalUtilities.Asterik + GlobalUtilities.Asterik + billItemDetailPerItem.ItemVarietyDistributionDetail.ItemVarietyDistributionDetailId + GlobalUtilities.Asterik + GlobalUtilities.Asterik + GlobalUtilities.Space + GlobalUtilities.Space + billItemDetailPerItem.Description;
                            billItemDetailsRow["ItemDescription"] = itemDescription;
                            billItemDetailsRow["ItemCode"] = billItemDetailPerItem.ItemVarietyDistributionDetail.ItemVarietyDistributionDetailId;
                            billItemDetailsRow["Quantity"] = billItemDetailPerItem.Quantity;
                            billItemDetailsRow["Rate"] = billItemDetailPerItem.SellingPrice;
                            billItemDetailsRow["Amount"] = billItemDetailPerItem.Amount;
                            storeAssistantDataSet.Tables["BillItemDetails"].Rows.Add(billItemDetailsRow);

                            // Each printed line is read again by id for the page copy; a line that
                            // is not found keeps its report row but is left out of the copy used
                            // for the tax rows.
                            BillItemDetail billItemDetailPerReportItem = _repositoryManager.BillItemDetailRepository.GetBillItemDetail(billItemDetailPerItem.BillItemDetailId);
                            if (billItemDetailPerReportItem != null)
                            {
                                billPerReport.BillItemDetails.Add(billItemDetailPerReportItem);
                            }                            
                            CurrentBillItemSerialNumber++;
                        }                        
                    }
                    
                    // preparing Bill Tax List   
                    foreach (TaxCalculation taxCalculation in billPerReport.TaxCalculation)
                    {
                        // One row per tax entry of the page copy, with the tax code, names,
                        // taxable amount and tax amount.
                        System.Data.DataRow taxCalculationsRow = storeAssistantDataSet.Tables["TaxCalculations"].NewRow();
                        taxCalculationsRow["TaxCode"] = taxCalculation.Tax.ModifiedTaxCode;
                        taxCalculationsRow["NameOnBill"] = taxCalculation.Tax.NameOnBill;
                        taxCalculationsRow["TaxName"] = taxCalculation.Tax.TaxName;
                        taxCalculationsRow["TaxableAmount"] = taxCalculation.TaxableAmount;
                        taxCalculationsRow["TaxAmount"] = taxCalculation.TaxAmount;
                        storeAssistantDataSet.Tables["TaxCalculations"].Rows.Add(taxCalculationsRow);
                    }                    
                    // The counter passed starts at 1 and grows by one per shown page, so it equals
                    // the page being shown.
                    NavigationActions.ShowBillItemDetailsReport(this, ref storeAssistantDataSet, CurrentBillPrintCounter, TotalReportPages, Properties.Settings.Default.BillCopies);
                    CurrentBillPrintCounter++;
                } while (CurrentBillItemSerialNumber <= printBill.BillItemDetails.Count);
                /// End of printing iterations per bill - do-while
            }
        }

        private void AddItem()
        {
            // With N considerable lines already on the bill, adding is allowed only while N + 1
            // does not exceed MaxAllowedBillItems.
            if ((BillItemDetailList.Count + 1) <= GlobalUtilities.MaxAllowedBillItems)
            {
                BillItemDetail newBillItemDetail = new BillItemDetail();
                newBillItemDetail.SetDefaultValues();

                // The blank line is handed to the dialog's view model by ref, and that view model
                // gets this one as its parent.
                BillItemDetailViewModel billItemDetailViewModel = new BillItemDetailViewModel(ref newBillItemDetail, _repositoryManager);
                billItemDetailViewModel.ParentViewModel = this;
                billItemDetailViewModel.SetDefaultValues();
                
                NavigationActions.ShowBillItemDetailsDialog(billItemDetailViewModel);
                
                // When the dialog reports an addition, the chosen distribution detail id goes
                // through the same lookup as a typed code, so a repeated item merges into its
                // existing line and the quantity starts from the item's default.
                if (billItemDetailViewModel.IsItemAddedOrUpdated == true)
                {
                    OnItemCodeEntered(newBillItemDetail.ItemVarietyDistributionDetail.ItemVarietyDistributionDetailId);
                }
                // Disposed after the dialog closes, whatever the outcome.
                billItemDetailViewModel.Dispose();
            }
            else
            {
                MessageBoxInvoker.Instance.ShowInformation(StringResource.Info_BillItems_LimitExceeded, StringResource.Close);
            }
        }

        private void RemoveItem(System.Collections.IList obj)
        {
            // The passed lines are copied before any removal, so the enumeration runs over a fixed
            // snapshot rather than a list that may change as lines leave the bill.
            List<BillItemDetail> somelist = new List<BillItemDetail>();
            foreach (BillItemDetail bid in obj)
            {
                somelist.Add(bid);
            }

            // Nothing is removed unless a line is selected, but the totals are announced below
            // either way.
            if (SelectedBillItemDetail != null)
            {
                foreach (BillItemDetail bid in somelist)
                {
                    this._bill.BillItemDetails.Remove(bid);
                }
                
                this.NotificationText = StringResource.Notification_BillViewModel_ItemRemoved;
            }
            somelist.Clear();
            
            // Update Related Fields
            OnPropertyChanged("BillItemDetailList");
            OnPropertyChanged("NotificationText");
            OnPropertyChanged("GrossTotalText");
            OnPropertyChanged("DiscountText");
            OnPropertyChanged("ExtraChargeText");
            OnPropertyChanged("RoundOffText");
            OnPropertyChanged("NetTotalText");
            OnPropertyChanged("TaxCalculationList");
            OnPropertyChanged("TotalTaxText");
            OnPropertyChanged("TotalTaxableAmountText");
        }
        
        #endregion
        
        #region Workspace Default Overrides

        public void SetDefaultValues()
        {                                    
            // Refreshes the staff list, then keeps the bill's own staff if it has one, otherwise
            // picks the firm's staff marked as default.
            this.UpdateStaffList();
            
            if (this._bill.Staff != null)
            {                
                this.SelectedStaff = this._bill.Staff;
            }
            else if (this.CurrentFirm != null)
            {                
                try
                {                    
                    // Single throws when the firm has no default staff or more than one; the empty
                    // catch then leaves the selection unchanged.
                    Staff defaultStaff = this.CurrentFirm.Staffs.Where(s => s.IsDefault).Single();
                    if (defaultStaff != null)
                    {                        
                        this.SelectedStaff = defaultStaff;
                    }
                }
                catch (Exception)
                {                    
                }                
            }
        }

        public void Reset()
        {
            // Clears the form for the next bill. Values go through the property setters, so texts
            // are trimmed and stored on the wrapped bill; the date becomes the last used date.
            this.BillDateText = this._lastUsedBillDate.ToStringInDDMMYYYYFormat();
            this.CustomerName = "";
            this.CustomerAddress = "";
            this.Notes = "";
            this.FlatDiscountAmountText = "";
            this.GrossDiscountRateText = "";
            this.EnteredItemCode = "";
            // Reapplies the staff defaults before every bound property is announced, so the view
            // re-reads everything in one pass.
            this.SetDefaultValues();

            // Update Related Fields
            this.OnPropertyChanged("BillItemDetailList");
            this.OnPropertyChanged("TitleName");
            this.OnPropertyChanged("BillNumberText");
            this.OnPropertyChanged("BillDateText");
            this.OnPropertyChanged("CustomerName");
            this.OnPropertyChanged("CustomerAddress");
            this.OnPropertyChanged("CustomerPhone");
            this.OnPropertyChanged("Notes");            
            this.OnPropertyChanged("CreationDateTime");  
            this.OnPropertyChanged("EditionDateTime");
            this.OnPropertyChanged("SelectedStaff");
            this.OnPropertyChanged("StaffList");
            this.OnPropertyChanged("IsDiscounted");
            this.OnPropertyChanged("IsDiscountFlat");
            this.OnPropertyChanged("IsDiscountGross");
            this.OnPropertyChanged("FlatDiscountAmountText");
            this.OnPropertyChanged("GrossDiscountRateText");
            this.OnPropertyChanged("IsExtraCharged");
            this.OnPropertyChanged("IsExtraChargeFlat");
            this.OnPropertyChanged("IsExtraChargeGross");
            this.OnPropertyChanged("FlatExtraChargeAmountText");
            this.OnPropertyChanged("GrossExtraChargeRateText");
            this.OnPropertyChanged("NotificationText");            
            this.OnPropertyChanged("GrossTotalText");
            this.OnPropertyChanged("DiscountText");
            this.OnPropertyChanged("ExtraChargeText");
            this.OnPropertyChanged("RoundOffText");
            this.OnPropertyChanged("NetTotalText");
            this.OnPropertyChanged("TaxCalculationList");
            this.OnPropertyChanged("TotalTaxText");
            this.OnPropertyChanged("TotalTaxableAmountText");
            this.OnPropertyChanged("EnteredItemCode");
            this.OnPropertyChanged("CurrencySymbol");                       
            // The setter already raises this notification; the next line raises it once more.
            this.GetReadyToAcceptItemCodesThroughBarcode = true;
            this.OnPropertyChanged("GetReadyToAcceptItemCodesThroughBarcode");
        }

        public bool IsNewBill
        {
            get
            {                
                // Queries the repository on each read, so it turns false as soon as the bill's id
                // is stored.
                return !this._repositoryManager.BillRepository.BillExists(this._bill.BillId);                
            }
        }

        private bool CanAddItem()
        {
            return true;
        }

        private bool CanEditItem()
        {
            return true;
        }

        private bool CanRemoveItem()
        {
            return true;
        }

        public void UpdateStaffList()
        {
            // Both a firm and a staff repository are required; either missing throws
            // ArgumentNullException.
            if (this.CurrentFirm == null)
            {
                throw new ArgumentNullException("CurrentFirm");
            }
            if (this._repositoryManager.StaffRepository == null)
            {
                throw new ArgumentNullException("_repositoryManager.StaffRepository");
            }
            if (_staffs != null)
            {
                // The old collection is emptied before being replaced, so anyone still holding it
                // sees it empty; bindings pick up the new one through the notification below.
                _staffs.Clear();
            }
            StaffFilter staffsFilter = new StaffFilter();
            staffsFilter.FirmId = this.CurrentFirm.FirmId;
            // The filter limits staff to this firm and includes its default staff, which
            // SetDefaultValues may then select.
            staffsFilter.IncludeDefaultStaff = true;
            
            _staffs = new ObservableCollection<Staff>(this._repositoryManager.StaffRepository.GetStaffs(staffsFilter));
            
            base.OnPropertyChanged("StaffList");
        }        
        
        #endregion

        #region Action Methods

        public void OnItemQuantityUpdated(BillItemDetail billItemDetail)        
        {
            // Called after a line's quantity changes; raises every total text and the tax list
            // that depend on quantities.
            this.OnPropertyChanged("GrossTotalText");
            this.OnPropertyChanged("DiscountText");
            this.OnPropertyChanged("ExtraChargeText");
            this.OnPropertyChanged("RoundOffText");
            this.OnPropertyChanged("NetTotalText");
            this.OnPropertyChanged("TaxCalculationList");
            this.OnPropertyChanged("TotalTaxText");
            this.OnPropertyChanged("TotalTaxableAmountText");            
        }

        public void OnItemCodeEntered()
        {
            // A code that is blank or only spaces clears the notice and leaves the item list
            // alone.
            if (this.EnteredItemCode.Trim().Length > 0)
            {
                long enteredItemCode = 0;
                try
                {
                    // A parse failure leaves 0, so text such as abc or -5 gives the invalid-code
                    // notice, while 0042 looks up item 42.
                    enteredItemCode = Convert.ToInt64(this.EnteredItemCode);
                }
                catch (Exception)
                {
                }

                if (enteredItemCode > 0)
                {
                    // Same line limit as AddItem, counted over considerable lines only.
                    if ((BillItemDetailList.Count + 1) <= GlobalUtilities.MaxAllowedBillItems)
                    {
                        OnItemCodeEntered(enteredItemCode);
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowInformation(StringResource.Info_BillItems_LimitExceeded, StringResource.Close);
                    }
                }
                else 
                {
                    this.NotificationText = StringResource.Notification_BillViewModel_InvalidItemCode;
                }
                // The code is cleared after every non-blank attempt, so the next scan or entry
                // starts empty.
                this.EnteredItemCode = "";
            }
            else 
            {
                this.NotificationText = "";
                OnPropertyChanged("NotificationText");
                return;
            }  
        }

        private void OnItemCodeEntered(long enteredItemCode)
        {            
            // Adds or merges one line for a distribution detail id. The record must exist and
            // belong to the current firm through its lot, item and category; otherwise the
            // not-found notice is shown.
            ItemVarietyDistributionDetail itemVarietyDistributionDetail = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetail(enteredItemCode);
            if (this.CurrentFirm != null)
            {
                if (itemVarietyDistributionDetail != null)
                {
                    if (itemVarietyDistributionDetail.Lot.Item.Category.FirmId == this.CurrentFirm.FirmId)
                    {
                        bool isItemVarietyDistributionDetailValid = false;
                        // A default record counts only when ShouldConsiderDefaultOnly is set; any
                        // record that is not the default always counts.
                        if (itemVarietyDistributionDetail.IsDefault == true)
                        {
                            if (itemVarietyDistributionDetail.ShouldConsiderDefaultOnly == true)
                            {
                                isItemVarietyDistributionDetailValid = true;
                            }
                        }
                        else
                        {
                            isItemVarietyDistributionDetailValid = true;
                        }
                        if (isItemVarietyDistributionDetailValid)
                        {
                            // Step 1: Check if the bill item is already added
                            BillItemDetail billItemDetailAddedPreviously = null;
                            int indexOfBillItemAdded = -1;
                            // Only the first line whose distribution detail equals the record is
                            // taken out; the loop breaks at once, so the foreach takes no further
                            // step after the removal.
                            foreach (BillItemDetail bid in this._bill.BillItemDetails)
                            {
                                if (bid.ItemVarietyDistributionDetail.Equals(itemVarietyDistributionDetail))
                                {
                                    billItemDetailAddedPreviously = bid;
                                    indexOfBillItemAdded = this._bill.BillItemDetails.IndexOf(bid);
                                    this._bill.BillItemDetails.Remove(bid);
                                    break;
                                }
                            }
                            // Step 2: Prepare a new bill item to hold the item for the current bill
                            BillItemDetail billItemDetailToBeAddedOrUpdated = new BillItemDetail();

                            // Step 3: Populate the item details in it
                            billItemDetailToBeAddedOrUpdated.SetDefaultValues();
                            // The new line is built from the record with the item's default
                            // quantity; only the old line's quantity carries over, none of its
                            // other values.
                            billItemDetailToBeAddedOrUpdated.Lot = itemVarietyDistributionDetail.Lot;
                            billItemDetailToBeAddedOrUpdated.UpdateItemVarietyDistributionDetail(itemVarietyDistributionDetail);
                            billItemDetailToBeAddedOrUpdated.Quantity = itemVarietyDistributionDetail.Lot.Item.DefaultQuantity;
                            
                            // Step 4: Check if the bill item was added/updated or not
                            if (billItemDetailAddedPreviously == null)
                            {
                                // billItemDetailToBeAddedOrUpdated is a new entry
                                this._bill.BillItemDetails.Add(billItemDetailToBeAddedOrUpdated);
                                this.NotificationText = StringResource.Notification_BillViewModel_ItemAdded;
                            }
                            else if (indexOfBillItemAdded > -1)
                            {
                                // billItemDetailToBeAddedOrUpdated is an updated case
                                // billItemDetailAddedPreviously will die after this case
                                // Note: Old invalid entries carry -1 as quantity, which is replaced by 0 here
                                if (billItemDetailAddedPreviously.Quantity == GlobalUtilities.InvalidNumber)
                                {
                                    billItemDetailAddedPreviously.Quantity = 0;
                                }

                                // The merged quantity adds the old line's: a default of 1 and a
                                // previous 3 give 4, and the line goes back at the old index so
                                // the order of lines stays the same.
                                billItemDetailToBeAddedOrUpdated.Quantity = billItemDetailToBeAddedOrUpdated.Quantity + billItemDetailAddedPreviously.Quantity;
                                this._bill.BillItemDetails.Insert(indexOfBillItemAdded, billItemDetailToBeAddedOrUpdated);
                                this.NotificationText = StringResource.Notification_BillViewModel_ItemUpdated;
                                // Note in Case of inValid or not considerable Bill Item: 
                                // No need to handle this case because of DataBinding BillItemDetailsList & Validation Block(previous SaveBill())
                            }

                            // Step 5: Refresh the UI
                            this.SelectedBillItemDetail = billItemDetailToBeAddedOrUpdated;
                            // The new or merged line becomes the selection, and every total
                            // depending on the lines is announced.
                            this.OnPropertyChanged("BillItemDetailList");
                            this.OnPropertyChanged("SelectedBillItemDetail");
                            this.OnPropertyChanged("GrossTotalText");
                            this.OnPropertyChanged("DiscountText");
                            this.OnPropertyChanged("ExtraChargeText");
                            this.OnPropertyChanged("RoundOffText");
                            this.OnPropertyChanged("NetTotalText");
                            this.OnPropertyChanged("TaxCalculationList");
                            this.OnPropertyChanged("TotalTaxText");
                            this.OnPropertyChanged("TotalTaxableAmountText");
                        }
                        else 
                        {
                            this.NotificationText = StringResource.Notification_BillViewModel_ItemNotFound;
                        }
                    }
                    else 
                    {
                        this.NotificationText = StringResource.Notification_BillViewModel_ItemNotFound;
                    }
                }
                else 
                {
                    this.NotificationText = StringResource.Notification_BillViewModel_ItemNotFound;
                }
            }
            else 
            {
                this.NotificationText = StringResource.Notification_BillViewModel_ItemNotFound;
            }
            this.OnPropertyChanged("NotificationText");
        }       
                
        void UpdateTotals()
        {
        }

        void UpdateTax()
        {            
        }

        protected override void OnDispose()
        {
            // Disposes the repository manager received in the constructor; this view model must
            // not be used afterwards.
            this._repositoryManager.Dispose();
        }
        #endregion        
    }
}
