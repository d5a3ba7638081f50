/*
 * Shows a read-only text summary of one stock entry, looked up by the identifier the user types
 * for the kind of object picked from a list. The view model keeps the passed
 * SearchableObjectInformation, and its Id, InformationText and SelectedSearchableObject properties
 * read and write straight through to it, raising change notifications. SetDefaultValues fills the
 * kind list and re-announces the stored selection. ShowDetailsCommand then runs ShowDetails, which
 * loads the entry through the RepositoryManager, checks it against the parent's current firm and
 * builds the text one line at a time. The firm and user lookups work only while the parent view
 * model is a MainWndViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using System.Collections.ObjectModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class SearchableObjectInformationViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Created on the first read of ShowDetailsCommand and reused after that.
        /// </summary>
        RelayCommand _showDetailsCommand;

        /// <summary>
        /// The model that the pass-through properties edit in place; ShowDetails reads Id and
        /// SearchableObject from it and writes InformationText back.
        /// </summary>
        SearchableObjectInformation _searchableObjectInformation;

        /// <summary>
        /// Source for both the entry lookup and the variety value lookups in ShowDetails.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Both arguments are required; a null for either throws ArgumentNullException before any
        /// field is set.
        /// </summary>
        public SearchableObjectInformationViewModel(ref SearchableObjectInformation searchableObjectInformation, RepositoryManager repositoryManager)
        {
            if (searchableObjectInformation == null)
            {
                throw new ArgumentNullException("searchableObjectInformation");
            }

            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _searchableObjectInformation = searchableObjectInformation;
            _repositoryManager = repositoryManager;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// gets title of dialog
        /// </summary>
        public string TitleName
        {
            get
            {
                return StringResource.ItemVarietyDistributionInfoTitle;
            }
        }

        public string InformationText
        {
            get
            {
                return _searchableObjectInformation.InformationText;
            }
            set
            {
                // An equal value returns early so no notification is raised. Every append in
                // ShowDetails ends with a newline and so changes the text, which means each append
                // raises one notification.
                if (value == _searchableObjectInformation.InformationText)
                {
                    return;
                }

                _searchableObjectInformation.InformationText = value;
                base.OnPropertyChanged("InformationText");
            }
        }

        public string Id
        {
            get
            {
                return _searchableObjectInformation.Id;
            }
            set
            {
                if (value == _searchableObjectInformation.Id)
                {
                    return;
                }

                _searchableObjectInformation.Id = value;
                base.OnPropertyChanged("Id");
            }
        }

        public string SelectedSearchableObject
        {
            get
            {
                return _searchableObjectInformation.SearchableObject;
            }
            // Unlike Id and InformationText, this setter makes no equality check, so assigning the
            // same value still raises the notification; SetDefaultValues uses this to re-announce
            // the stored value.
            set
            {
                _searchableObjectInformation.SearchableObject = value;
                OnPropertyChanged("SelectedSearchableObject");
            }
        }

        /// <summary>
        /// The kinds offered for selection; UpdateSearchableObjectList refills this same instance
        /// in place.
        /// </summary>
        private ObservableCollection<string> _searchableObjects = new ObservableCollection<string>();

        public ObservableCollection<string> SearchableObjectList
        {
            get
            {
                return _searchableObjects;
            }
            set
            {
                _searchableObjects = value;
                base.OnPropertyChanged("SearchableObjectList");
            }
        }
        
        /// <summary>
        /// Resolved from the parent on every read by comparing the parent's runtime type name; any
        /// parent other than MainWndViewModel throws ArgumentNullException.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                string type = ParentViewModel.GetType().Name;
                switch (type) 
                { 
                    case "MainWndViewModel": 
                        return ((MainWndViewModel)this.ParentViewModel).CurrentFirm; 
                    default: 
                        throw new ArgumentNullException("CurrentFirm"); 
                } 
            }
        }

        /// <summary>
        /// Follows the same parent-type rule as CurrentFirm; ShowDetails reads it to decide which
        /// administrative lines to include.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                string type = ParentViewModel.GetType().Name;
                switch (type)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)this.ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public ICommand ShowDetailsCommand
        {
            get
            {
                if (_showDetailsCommand == null)
                    _showDetailsCommand = new RelayCommand(param => this.ShowDetails());
                return _showDetailsCommand;
            }
        }

        #endregion // Properties

        #region Methods
        /// <summary>
        /// Shows details from ID of Object Selected
        /// </summary>
        public void ShowDetails()
        {
            // The text is cleared first, so a kind other than Item leaves it empty when the method
            // returns.
            InformationText = "";
            // Becomes true only after the whole summary has been built; while it is still false at
            // the end of the Item branch, the not-found message replaces the text.
            bool isErrorFound = false;
            if (SelectedSearchableObject.Equals(StringResource.Item))
            {
                // An empty Id skips the lookup, which leaves the flag false and produces the
                // not-found message.
                if (!Id.IsEmpty())
                {
                    long itemVarietyDistributionDetailId = 0;
                    // Any exception in this block is caught and swallowed, such as a
                    // FormatException from a non-numeric Id like "12a", an OverflowException from
                    // a value beyond the long range, or one thrown by the parent lookups. The flag
                    // then stays false, so the not-found message replaces any text appended so
                    // far.
                    try
                    {
                        itemVarietyDistributionDetailId = Convert.ToInt64(Id);

                        ItemVarietyDistributionDetail itemVarietyDistributionDetail = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetail(itemVarietyDistributionDetailId);

                        // A missing entry skips the summary and ends in the not-found message.
                        if (CurrentFirm != null && itemVarietyDistributionDetail != null)
                        {
                            // The entry counts as the current firm's only if the category of its
                            // lot's item carries that firm's id; entries of other firms are
                            // reported as not found.
                            if (itemVarietyDistributionDetail.Lot.Item.Category.FirmId == CurrentFirm.FirmId)
                            {
                                // A non-default entry is always shown, but a default entry is
                                // shown only when its ShouldConsiderDefaultOnly flag is set. For
                                // example, IsDefault true with ShouldConsiderDefaultOnly false
                                // leaves this false and leads to the not-found message.
                                bool shouldConsiderIVDD = false;
                                if (!itemVarietyDistributionDetail.IsDefault)
                                {
                                    shouldConsiderIVDD = true;
                                }
                                else if (itemVarietyDistributionDetail.ShouldConsiderDefaultOnly)
                                {
                                    shouldConsiderIVDD = true;
                                }

                                if (shouldConsiderIVDD)
                                {
                                    // Each line has the form label, space, colon, space, value,
                                    // newline, and is appended through the InformationText setter,
                                    // so the model and the view update as the text grows.
                                    InformationText = InformationText + StringResource.ItemCode + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.ItemVarietyDistributionDetailId + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.ItemName + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.Item.ItemName + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.ShortCode + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.Item.ShortCode + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.ItemNameOnBill + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.Item.ItemNameOnBill + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.Manufacturer + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.Item.Manufacturer + GlobalUtilities.NewLine;
                                    // Adds one line per variety value id, labelled with its
                                    // feature name; an id for which the repository returns null is
                                    // skipped without a line.
                                    List<long> varietyValueCombination = itemVarietyDistributionDetail.VarietyValueCombination;
                                    foreach (long varietyValueId in varietyValueCombination)
                                    {
                                        VarietyValue currentVarietyValue = _repositoryManager.VarietyValueRepository.GetVarietyValue(varietyValueId);
                                        if (currentVarietyValue != null)
                                        {
                                            InformationText = InformationText + currentVarietyValue.VarietyFeature.VarietyFeatureName + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + currentVarietyValue.VarietyValueName + GlobalUtilities.NewLine;
                                        

                                        }
                                    }
                                    

                                    // The purchase price appears only for users with
                                    // administrative rights. Prices use format F2, so 12.5 becomes
                                    // 12.50 with the current culture's decimal separator.
                                    if (CurrentUser.HasAdministrativeRights())
                                    {
                                        InformationText = InformationText + StringResource.PurchasePrice + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + string.Format("{0:F2}", itemVarietyDistributionDetail.Lot.PurchasePrice) + GlobalUtilities.NewLine;
                                        
                                    }
                                    InformationText = InformationText + StringResource.SellingPrice + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + string.Format("{0:F2}", itemVarietyDistributionDetail.Lot.SellingPrice) + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.ApplyIncentive + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.Item.IsIncentivableText + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.IsSpecial + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.IsSpecialText + GlobalUtilities.NewLine;

                                    // Incentive details apply only to special lots. Flat takes
                                    // precedence when both flags are set, and a special lot with
                                    // neither flag adds no incentive line.
                                    if (itemVarietyDistributionDetail.Lot.IsSpecial)
                                    {
                                        if (itemVarietyDistributionDetail.Lot.IsFlatIncentive)
                                        {
                                            InformationText = InformationText + StringResource.SpecialFlatIncentive + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.FlatIncentiveAmountText + GlobalUtilities.NewLine;
                                        }
                                        else if (itemVarietyDistributionDetail.Lot.IsGrossIncentive)
                                        {
                                            InformationText = InformationText + StringResource.SpecialGrosslIncentiveRate + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.GrossIncentiveRateText + GlobalUtilities.Space + GlobalUtilities.PercentText + GlobalUtilities.NewLine;
                                        }
                                    }
                                    InformationText = InformationText + StringResource.Vendor + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.VendorName + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.Date + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.LotDateText + GlobalUtilities.NewLine;
                                    
                                    // The hidden flag is shown only to administrators whose last
                                    // used working mode equals the advanced mode string.
                                    if (CurrentUser.HasAdministrativeRights() && CurrentUser.LastUsedWorkingMode.Equals(StringResource.WorkingModeAdvance))
                                    {
                                        InformationText = InformationText + StringResource.IsHidden + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.Lot.IsHiddenText + GlobalUtilities.NewLine;
                                    }
                                    

                                    InformationText = InformationText + StringResource.QuantityOrdered + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.QuantityOrderedText + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.QuantitySold + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.QuantitySoldText + GlobalUtilities.NewLine;
                                    InformationText = InformationText + StringResource.QuantityInStock + GlobalUtilities.Space + GlobalUtilities.Colon + GlobalUtilities.Space + itemVarietyDistributionDetail.QuantityInStock + GlobalUtilities.NewLine;
                                    // True here means the entry was found and fully written out,
                                    // which suppresses the not-found message below.
                                    isErrorFound = true;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    
                } 
               
                if(!isErrorFound){
                    InformationText = StringResource.Error_SearchableObjectInformation_Item_Not_Found;
                            
                } 
            }
            
        }

        /// <summary>
        /// Must be called after construction to fill the kind list. Reassigning the model's own
        /// SearchableObject then raises the change notification, so the view can select that value
        /// within the refreshed list.
        /// </summary>
        public void SetDefaultValues()
        {
            UpdateSearchableObjectList();

            SelectedSearchableObject = _searchableObjectInformation.SearchableObject;
        }

        /// <summary>
        /// The list is cleared and refilled in place rather than replaced. It always ends up
        /// holding just the Item entry, which the sort leaves unchanged.
        /// </summary>
        public void UpdateSearchableObjectList()
        {
            if (_searchableObjects != null) { _searchableObjects.Clear(); }
            _searchableObjects.Add(StringResource.Item);
          
            ListExtension.BubbleSort(_searchableObjects);
            

            // Re-announces the same collection instance so the binding picks up its new contents.
            base.OnPropertyChanged("SearchableObjectList");
        }

        #endregion // Methods
    }


}
