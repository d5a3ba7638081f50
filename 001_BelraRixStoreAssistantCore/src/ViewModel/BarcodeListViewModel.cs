/*
 * Builds barcode rows from item variety distribution details and lets the user set a quantity for
 * each row. Rows with a positive quantity become Code39 print entries that are shown in a print
 * dialog. UpdateBarcodeList refills the shared collection and resets every quantity to zero, so
 * GenerateBarcodes only finds something to print after the user has entered quantities.
 * GenerateBarcodes first validates every row and builds print entries only when no errors were
 * collected; otherwise it shows all the errors in one message. CurrentItem and
 * GetVarietyFeatureList read from the parent view model, which must be a LotViewModel or a
 * LotListViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class BarcodeListViewModel : WorkspaceViewModel
    {
        #region Variables
        
        /// <summary>
        /// Starts empty rather than null. UpdateBarcodeList clears and refills it in place, and
        /// GenerateBarcodes reads the quantities from it.
        /// </summary>
        ObservableCollection<Barcode> _barcodes = new ObservableCollection<Barcode>();
        readonly RepositoryManager _repositoryManager;
        Barcode _selectedBarcode;
        RelayCommand _generateBarcodesCommand;

        #endregion

        #region Constructors

        public BarcodeListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");
            this._repositoryManager = repositoryManager;
        }

        #endregion

        #region Properties

        public ObservableCollection<Barcode> BarcodeList
        {
            get { return _barcodes; }
            set
            {
                _barcodes = value;
                base.OnPropertyChanged("BarcodeList");
            }
        }
                
        public Barcode SelectedBarcode
        {
            get { return _selectedBarcode; }
            set
            {
                _selectedBarcode = value;
                OnPropertyChanged("SelectedBarcode");
            }
        }

        /// <summary>
        /// The parent is matched by its runtime type name, so a subclass of either listed type
        /// falls through to the throw. A null ParentViewModel fails at GetType before the switch is
        /// reached.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                string parentViewModel = ParentViewModel.GetType().Name;
                switch (parentViewModel)
                {
                    case "LotViewModel":
                        return ((LotViewModel)ParentViewModel).CurrentItem;
                    case "LotListViewModel":
                        return ((LotListViewModel)ParentViewModel).CurrentItem;
                }
                throw new ArgumentNullException("CurrentItem");
            }
        }

        /// <summary>
        /// Returns null when there is no parent or the item's category is not found. Otherwise it
        /// returns a new list of the category's features sorted with BubbleSort, so the category's
        /// own collection keeps its order.
        /// </summary>
        public List<VarietyFeature> GetVarietyFeatureList()
        {
            if (this.ParentViewModel != null)
            {
                long categoryId = this.CurrentItem.CategoryId;
                Category theObject = _repositoryManager.CategoryRepository.GetCategory(categoryId);
                if (theObject != null)
                {
                    List<VarietyFeature> tempList = theObject.VarietyFeatures.ToList();
                    tempList.BubbleSort();
                    return tempList;
                }
                else
                    return null;
            }
            else
                return null;
        }

        public string ExtraInformation { get; set; }

        public string TitleName
        {
            get { return StringResource.BarcodePrintList; }
        }

        /// <summary>
        /// Created on first access and then reused. No can-execute delegate is passed, so the
        /// command is not gated here.
        /// </summary>
        public ICommand GenerateBarcodesCommand
        {
            get
            {
                if (_generateBarcodesCommand == null)
                {
                    _generateBarcodesCommand = new RelayCommand(
                        param => this.GenerateBarcodes());
                }

                return _generateBarcodesCommand;
            }
        }
        


        #endregion

        #region Methods

        /// <summary>
        /// Clears in place instead of assigning a new collection, so views bound to BarcodeList
        /// keep the same instance. A null argument throws when the foreach starts.
        /// </summary>
        public void UpdateBarcodeList(List<ItemVarietyDistributionDetail> itemVarietyDistributionDetails)
        {
            if (_barcodes != null)
                _barcodes.Clear();

            foreach (var ivdd in itemVarietyDistributionDetails)
            {
                VarietyDistribution varietyDistribution = GlobalUtilities.ItemVarietyDistributionDetailToVarietyDistribution(ivdd, _repositoryManager);
                Barcode barcode = new Barcode(ref varietyDistribution);
                // Every row starts at zero, so the user must enter a quantity before
                // GenerateBarcodes accepts the list.
                barcode.BarcodeQuantity = 0;
                // This detail id is what GenerateBarcodes later encodes as the barcode data.
                barcode.ItemCode = ivdd.ItemVarietyDistributionDetailId;
                _barcodes.Add(barcode);
            }
            OnPropertyChanged("BarcodeList");
        }

        public void GenerateBarcodes()
        {
            List<string> errors = new List<string>();
            int totalQuantity = 0;
            foreach (Barcode barcode in _barcodes)
            {
                //Check For Quantity
                barcode.IsValid(ref errors);
                // Sums the quantities over all rows. For example, quantities 0, 2 and 3 give 5 and
                // pass, while all zeros give 0 and add the quantity-not-specified error.
                totalQuantity += barcode.BarcodeQuantity;
            }
            if (totalQuantity <= 0)
                errors.Add(StringResource.Error_Barcode_QuantityNotSpecified);
            if (errors.Count <= 0)
            {
                BarcodePrintViewModel barcodePrintViewModel = new BarcodePrintViewModel();
                barcodePrintViewModel.ParentViewModel = this;
                foreach (Barcode barcode in _barcodes)
                {
                    // Rows left at zero are skipped, so only rows with a positive quantity produce
                    // print entries.
                    if (barcode.BarcodeQuantity > 0)
                    {
                        PrintableBarcode printableBarcode = new PrintableBarcode();
                        printableBarcode.BarcodeType = PrintableBarcode.BarcodeEnum.Code39;
                        printableBarcode.Data = barcode.ItemCode.ToString();
                        printableBarcode.CheckDigit = PrintableBarcode.YesNoEnum.No;
                        printableBarcode.Quantity = (Int16)barcode.BarcodeQuantity;
    	                printableBarcode.encode();
                        ItemVarietyDistributionDetail itemVarietyDistributionDetail = barcode.VarietyDistribution.ToItemVarietyDistributionDetail();
                        // The price text is the firm's currency symbol, a space, then the lot's
                        // selling price text.
                        printableBarcode.PriceText = barcode.VarietyDistribution.Lot.FYInfo.Firm.CurrencySymbol + GlobalUtilities.Space + barcode.VarietyDistribution.Lot.SellingPriceText;
                        printableBarcode.ItemName = barcode.VarietyDistribution.Lot.Item.ShortCode;
                        printableBarcode.DescriptionText = string.Empty;
                        // Each variety feature adds its name, the colon separator, a space, its
                        // value and a trailing space. Default values print the short not-specified
                        // text instead. For example, a size of M and a default colour give "Size"
                        // + colon + " M " followed by "Colour" + colon + " " + the not-specified
                        // text + " ".
                        foreach (VarietyValue varietyvalue in barcode.VarietyDistribution.VarietyValueList)
                        {
                            printableBarcode.DescriptionText += varietyvalue.VarietyFeature.VarietyFeatureName + GlobalUtilities.Colon + GlobalUtilities.Space;
                            if (varietyvalue.IsDefault)
                                printableBarcode.DescriptionText += StringResource.NotSpecifiedShort;
                            else
                                printableBarcode.DescriptionText += varietyvalue.VarietyValueName;
                            printableBarcode.DescriptionText += GlobalUtilities.Space;
                        }
                        printableBarcode.VendorName = barcode.VarietyDistribution.Lot.Vendor.ShortName;
                        printableBarcode.FirmName = barcode.VarietyDistribution.Lot.FYInfo.Firm.ShortName;
                        // The trimmed text is written back to the property on every printed row.
                        // Null, empty or whitespace-only text leaves the entry's ExtraInformation
                        // unset.
                        if (this.ExtraInformation != null)
                        {
                            this.ExtraInformation = this.ExtraInformation.Trim();
                            if (this.ExtraInformation.Length > 0)
                            {
                                printableBarcode.ExtraInformation = this.ExtraInformation;
                            }
                        }
                        barcodePrintViewModel.PrintableBarcodeList.Add(printableBarcode);
                    }
                }
                NavigationActions.ShowBarcodePrintDialog(barcodePrintViewModel);
                // The print view model is disposed as soon as the dialog call returns.
                barcodePrintViewModel.Dispose();
            }
            else
            {
                string allErrors = "";
                // All collected messages are joined into one string so they appear in a single
                // error box.
                allErrors = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Barcode_CannotPrint, StringResource.Error_Errors, allErrors, StringResource.Close);
            }
        }
        #endregion
    }
}
