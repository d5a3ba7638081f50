/*
 * Edits the store's printing and bill options through a dialog, backed by the application's user
 * settings. The constructor copies every stored setting into the caller's Option object. The bound
 * properties then read and write that same object, raising change notification. Save validates the
 * object, copies every value back into the settings, persists them and closes the workspace. Edits
 * go straight into the shared object, so the caller sees them even when Save is never reached;
 * only the stored settings wait for a valid Save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the options dialog. The options are kept in Core's user settings under the
    /// names of the Option properties; the dialog reads them into the option it is given and
    /// writes them back when saved.
    /// </summary>
    public class OptionViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// This holds the caller's own object, not a copy. Every setter below writes into it, so a
        /// cancelled dialog still leaves the typed values in the caller's option while the stored
        /// settings stay unchanged.
        /// </summary>
        private Option _option;
        /// <summary>
        /// Created on the first read of SaveCommand and reused after that.
        /// </summary>
        private RelayCommand _saveCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Fills the caller's option from the settings. The options live in the settings, not in
        /// the database, so the repository manager is not used.
        /// </summary>
        public OptionViewModel(ref Option option, RepositoryManager repositoryManager)
        {
            // The check must come before LoadOptions, which dereferences _option in every
            // assignment. A null option fails here, naming the parameter, rather than later inside
            // LoadOptions.
            if (option == null)
            {
                throw new ArgumentNullException("option");
            }
            _option = option;
            // Loading in the constructor means the first bindings already see the stored values.
            // Anything the caller had put into the option beforehand is overwritten field by
            // field.
            LoadOptions();
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // No can-execute condition is given here, so saving is never blocked by the
                    // command itself. Whether the save goes through is decided inside Save by
                    // validation.
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        #endregion

        #region Properties

        public override string TitleName
        {
            get
            {
                return StringResource.OptionsTitle;
            }
        }

        /// <summary>
        /// Name of the bill template.
        /// </summary>
        public string BillTemplate
        {
            get
            {
                return _option.BillTemplate;
            }
            set
            {
                // A write of the current value returns early, so a binding pushing the same value
                // back raises no second PropertyChanged. Every setter below repeats this pattern.
                // For strings, == compares contents: "Bill" replacing "Bill" raises nothing, while
                // "Bill " replacing "Bill" is stored and raised.
                if (value == _option.BillTemplate)
                {
                    return;
                }
                _option.BillTemplate = value;
                OnPropertyChanged("BillTemplate");
            }
        }

        /// <summary>
        /// Name of the printer that prints bills.
        /// </summary>
        public string BillPrinterName
        {
            get
            {
                return _option.BillPrinterName;
            }
            set
            {
                if (value == _option.BillPrinterName)
                {
                    return;
                }
                _option.BillPrinterName = value;
                OnPropertyChanged("BillPrinterName");
            }
        }

        /// <summary>
        /// Name of the printer that prints barcode labels.
        /// </summary>
        public string BarcodeLabelPrinterName
        {
            get
            {
                return _option.BarcodeLabelPrinterName;
            }
            set
            {
                if (value == _option.BarcodeLabelPrinterName)
                {
                    return;
                }
                _option.BarcodeLabelPrinterName = value;
                OnPropertyChanged("BarcodeLabelPrinterName");
            }
        }

        /// <summary>
        /// Left margin of the barcode label page, as typed.
        /// </summary>
        public string BarcodeLeftMarginText
        {
            get
            {
                return _option.BarcodeLeftMarginText;
            }
            set
            {
                if (value == _option.BarcodeLeftMarginText)
                {
                    return;
                }
                // The dialog edits this text form, but LoadOptions and SaveOptions copy the
                // numeric BarcodeLeftMargin. What reaches the settings is whatever that numeric
                // property holds when Save runs.
                _option.BarcodeLeftMarginText = value;
                OnPropertyChanged("BarcodeLeftMarginText");
            }
        }

        /// <summary>
        /// Top margin of the barcode label page, as typed.
        /// </summary>
        public string BarcodeTopMarginText
        {
            get
            {
                return _option.BarcodeTopMarginText;
            }
            set
            {
                if (value == _option.BarcodeTopMarginText)
                {
                    return;
                }
                // As with the left margin, the settings receive the numeric BarcodeTopMargin, not
                // this text.
                _option.BarcodeTopMarginText = value;
                OnPropertyChanged("BarcodeTopMarginText");
            }
        }

        /// <summary>
        /// Number of copies of a bill to print, as typed.
        /// </summary>
        public string BillCopiesText
        {
            get
            {
                return _option.BillCopiesText;
            }
            set
            {
                if (value == _option.BillCopiesText)
                {
                    return;
                }
                // The settings receive the numeric BillCopies, not this text.
                _option.BillCopiesText = value;
                OnPropertyChanged("BillCopiesText");
            }
        }

        /// <summary>
        /// Name of the tax shown on bills.
        /// </summary>
        public string TaxName
        {
            get
            {
                return _option.TaxName;
            }
            set
            {
                if (value == _option.TaxName)
                {
                    return;
                }
                _option.TaxName = value;
                OnPropertyChanged("TaxName");
            }
        }

        /// <summary>
        /// First note on bills.
        /// </summary>
        public string BillNote1
        {
            get
            {
                return _option.BillNote1;
            }
            set
            {
                if (value == _option.BillNote1)
                {
                    return;
                }
                _option.BillNote1 = value;
                OnPropertyChanged("BillNote1");
            }
        }

        /// <summary>
        /// Second note on bills.
        /// </summary>
        public string BillNote2
        {
            get
            {
                return _option.BillNote2;
            }
            set
            {
                if (value == _option.BillNote2)
                {
                    return;
                }
                _option.BillNote2 = value;
                OnPropertyChanged("BillNote2");
            }
        }

        /// <summary>
        /// Third note on bills.
        /// </summary>
        public string BillNote3
        {
            get
            {
                return _option.BillNote3;
            }
            set
            {
                if (value == _option.BillNote3)
                {
                    return;
                }
                _option.BillNote3 = value;
                OnPropertyChanged("BillNote3");
            }
        }

        /// <summary>
        /// Heading of the signature on bills.
        /// </summary>
        public string SignatureHeading
        {
            get
            {
                return _option.SignatureHeading;
            }
            set
            {
                if (value == _option.SignatureHeading)
                {
                    return;
                }
                _option.SignatureHeading = value;
                OnPropertyChanged("SignatureHeading");
            }
        }

        /// <summary>
        /// Whether the firm's name is printed on bills.
        /// </summary>
        public bool PrintFirmNameOnBill
        {
            get
            {
                return _option.PrintFirmNameOnBill;
            }
            set
            {
                // Booleans follow the same rule: ticking a box that is already ticked changes
                // nothing and raises nothing.
                if (value == _option.PrintFirmNameOnBill)
                {
                    return;
                }
                _option.PrintFirmNameOnBill = value;
                OnPropertyChanged("PrintFirmNameOnBill");
            }
        }

        /// <summary>
        /// Whether the firm's address is printed on bills.
        /// </summary>
        public bool PrintFirmAddressOnBill
        {
            get
            {
                return _option.PrintFirmAddressOnBill;
            }
            set
            {
                if (value == _option.PrintFirmAddressOnBill)
                {
                    return;
                }
                _option.PrintFirmAddressOnBill = value;
                OnPropertyChanged("PrintFirmAddressOnBill");
            }
        }

        /// <summary>
        /// Whether the selling price can be edited on a bill.
        /// </summary>
        public bool EditableSellingPrice
        {
            get
            {
                return _option.EditableSellingPrice;
            }
            set
            {
                if (value == _option.EditableSellingPrice)
                {
                    return;
                }
                _option.EditableSellingPrice = value;
                OnPropertyChanged("EditableSellingPrice");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the options and stores them in the settings. Validation errors are shown and
        /// leave the dialog open.
        /// </summary>
        public void Save()
        {
            // IsValid adds its messages to this list, which CreateSingleString then joins into the
            // one text shown to the user.
            List<string> errors = new List<string>();
            if (!_option.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_OptionViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                // Returning here skips both SaveOptions and the close. Invalid values never reach
                // the settings, and the dialog stays open for correction, though the values remain
                // in the caller's option.
                return;
            }

            // The settings are written before the workspace closes. If SaveOptions throws,
            // CloseCommand is not reached and the dialog stays open.
            SaveOptions();
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Copies each stored setting onto the option, one field at a time. This includes the
        /// eleven list templates that no property here exposes; they pass through unchanged to
        /// SaveOptions. A setting added to both the settings and Option must be added here and in
        /// SaveOptions in step. Otherwise it is either never shown or never saved.
        /// </summary>
        private void LoadOptions()
        {
            _option.BillTemplate = Settings.Default.BillTemplate;
            _option.BillListTemplate = Settings.Default.BillListTemplate;
            _option.DayWiseIncentiveListTemplate = Settings.Default.DayWiseIncentiveListTemplate;
            _option.DayWiseSalesListTemplate = Settings.Default.DayWiseSalesListTemplate;
            _option.ItemListTemplate = Settings.Default.ItemListTemplate;
            _option.LotListTemplate = Settings.Default.LotListTemplate;
            _option.MonthWiseIncentiveListTemplate = Settings.Default.MonthWiseIncentiveListTemplate;
            _option.MonthWiseSalesListTemplate = Settings.Default.MonthWiseSalesListTemplate;
            _option.PurchaseListTemplate = Settings.Default.PurchaseListTemplate;
            _option.StaffListTemplate = Settings.Default.StaffListTemplate;
            _option.StaffWiseIncentiveListTemplate = Settings.Default.StaffWiseIncentiveListTemplate;
            _option.VendorListTemplate = Settings.Default.VendorListTemplate;
            _option.BillPrinterName = Settings.Default.BillPrinterName;
            _option.BarcodeLabelPrinterName = Settings.Default.BarcodeLabelPrinterName;
            _option.TaxName = Settings.Default.TaxName;
            _option.BillNote1 = Settings.Default.BillNote1;
            _option.BillNote2 = Settings.Default.BillNote2;
            _option.BillNote3 = Settings.Default.BillNote3;
            _option.SignatureHeading = Settings.Default.SignatureHeading;
            // These three lines load the numeric values, not the text forms the dialog binds to.
            _option.BillCopies = Settings.Default.BillCopies;
            _option.BarcodeLeftMargin = Settings.Default.BarcodeLeftMargin;
            _option.BarcodeTopMargin = Settings.Default.BarcodeTopMargin;
            _option.PrintFirmNameOnBill = Settings.Default.PrintFirmNameOnBill;
            _option.PrintFirmAddressOnBill = Settings.Default.PrintFirmAddressOnBill;
            _option.EditableSellingPrice = Settings.Default.EditableSellingPrice;
        }

        /// <summary>
        /// Mirrors LoadOptions field for field. Assigning to Settings.Default only changes the
        /// settings held in memory; the final Save call writes them to the user's settings store.
        /// </summary>
        private void SaveOptions()
        {
            Settings.Default.BillTemplate = _option.BillTemplate;
            Settings.Default.BillListTemplate = _option.BillListTemplate;
            Settings.Default.DayWiseIncentiveListTemplate = _option.DayWiseIncentiveListTemplate;
            Settings.Default.DayWiseSalesListTemplate = _option.DayWiseSalesListTemplate;
            Settings.Default.ItemListTemplate = _option.ItemListTemplate;
            Settings.Default.LotListTemplate = _option.LotListTemplate;
            Settings.Default.MonthWiseIncentiveListTemplate = _option.MonthWiseIncentiveListTemplate;
            Settings.Default.MonthWiseSalesListTemplate = _option.MonthWiseSalesListTemplate;
            Settings.Default.PurchaseListTemplate = _option.PurchaseListTemplate;
            Settings.Default.StaffListTemplate = _option.StaffListTemplate;
            Settings.Default.StaffWiseIncentiveListTemplate = _option.StaffWiseIncentiveListTemplate;
            Settings.Default.VendorListTemplate = _option.VendorListTemplate;
            Settings.Default.BillPrinterName = _option.BillPrinterName;
            Settings.Default.BarcodeLabelPrinterName = _option.BarcodeLabelPrinterName;
            Settings.Default.TaxName = _option.TaxName;
            Settings.Default.BillNote1 = _option.BillNote1;
            Settings.Default.BillNote2 = _option.BillNote2;
            Settings.Default.BillNote3 = _option.BillNote3;
            Settings.Default.SignatureHeading = _option.SignatureHeading;
            Settings.Default.BillCopies = _option.BillCopies;
            Settings.Default.BarcodeLeftMargin = _option.BarcodeLeftMargin;
            Settings.Default.BarcodeTopMargin = _option.BarcodeTopMargin;
            Settings.Default.PrintFirmNameOnBill = _option.PrintFirmNameOnBill;
            Settings.Default.PrintFirmAddressOnBill = _option.PrintFirmAddressOnBill;
            Settings.Default.EditableSellingPrice = _option.EditableSellingPrice;
            // Without this call the new values would last only until the application exits.
            Settings.Default.Save();
        }

        #endregion
    }
}
