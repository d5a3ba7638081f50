using System;
using System.Collections.Generic;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// View model of the item details dialog. It adds a new item of the current firm or updates
    /// an existing one, and from a stored item opens its lot list and the spread of its stock
    /// over varieties. Moving a stored item to another category rebuilds its lots' variety rows
    /// for the new category's features.
    /// </summary>
    public class ItemViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        private Item _item;
        /// <summary>
        /// The category the item is stored under, to tell after an update whether it moved.
        /// </summary>
        private long _storedCategoryId;
        private RelayCommand _saveCommand;
        private RelayCommand _chooseCategoryCommand;
        private RelayCommand _showLotsCommand;
        private RelayCommand _showVarietyDistributionCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// The dialog edits the caller's item itself. Call SetDefaultValues after ParentViewModel
        /// is set.
        /// </summary>
        public ItemViewModel(ref Item item, RepositoryManager repositoryManager)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _item = item;
            _repositoryManager = repositoryManager;
            _storedCategoryId = item.CategoryId;
        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save());
                }
                return _saveCommand;
            }
        }

        public ICommand ChooseCategoryCommand
        {
            get
            {
                if (_chooseCategoryCommand == null)
                {
                    _chooseCategoryCommand = new RelayCommand(param => this.ChooseCategory());
                }
                return _chooseCategoryCommand;
            }
        }

        /// <summary>
        /// Opens the lot list of a stored item.
        /// </summary>
        public ICommand ShowLotsCommand
        {
            get
            {
                if (_showLotsCommand == null)
                {
                    _showLotsCommand = new RelayCommand(param => this.ShowLots(), param => !this.IsNewItem);
                }
                return _showLotsCommand;
            }
        }

        /// <summary>
        /// Opens the spread of a stored item's stock over its varieties.
        /// </summary>
        public ICommand ShowVarietyDistributionCommand
        {
            get
            {
                if (_showVarietyDistributionCommand == null)
                {
                    _showVarietyDistributionCommand = new RelayCommand(param => this.ShowVarietyDistribution(), param => !this.IsNewItem);
                }
                return _showVarietyDistributionCommand;
            }
        }

        #endregion

        #region Common Properties

        public override string TitleName
        {
            get
            {
                return StringResource.ItemDetailsTitle;
            }
        }

        /// <summary>
        /// True until the item is stored: a stored item has an id.
        /// </summary>
        public bool IsNewItem
        {
            get
            {
                return _item.ItemId == 0;
            }
        }

        /// <summary>
        /// Only an ItemListViewModel parent is recognised; any other parent throws.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "ItemListViewModel":
                        return ((ItemListViewModel)ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        /// <summary>
        /// Same parent rule as CurrentFirm.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "ItemListViewModel":
                        return ((ItemListViewModel)ParentViewModel).CurrentUser;
                }
                throw new ArgumentNullException("CurrentUser");
            }
        }

        /// <summary>
        /// The item this dialog edits; the lot list opened from here reads it.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                return _item;
            }
        }

        #endregion

        #region Item Properties

        public string ItemName
        {
            get
            {
                return _item.ItemName;
            }
            set
            {
                if (value == _item.ItemName)
                {
                    return;
                }
                _item.ItemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        public string ItemNameOnBill
        {
            get
            {
                return _item.ItemNameOnBill;
            }
            set
            {
                if (value == _item.ItemNameOnBill)
                {
                    return;
                }
                _item.ItemNameOnBill = value;
                OnPropertyChanged("ItemNameOnBill");
            }
        }

        public string ShortCode
        {
            get
            {
                return _item.ShortCode;
            }
            set
            {
                if (value == _item.ShortCode)
                {
                    return;
                }
                _item.ShortCode = value;
                OnPropertyChanged("ShortCode");
            }
        }

        public string Manufacturer
        {
            get
            {
                return _item.Manufacturer;
            }
            set
            {
                if (value == _item.Manufacturer)
                {
                    return;
                }
                _item.Manufacturer = value;
                OnPropertyChanged("Manufacturer");
            }
        }

        /// <summary>
        /// The quantity a bill line of this item starts with, as typed; text that is not a number
        /// is kept and reported by validation.
        /// </summary>
        public string DefaultQuantityText
        {
            get
            {
                return _item.DefaultQuantityText;
            }
            set
            {
                if (value == _item.DefaultQuantityText)
                {
                    return;
                }
                _item.DefaultQuantityText = value;
                OnPropertyChanged("DefaultQuantityText");
            }
        }

        public bool IsIncentivable
        {
            get
            {
                return _item.IsIncentivable;
            }
            set
            {
                if (value == _item.IsIncentivable)
                {
                    return;
                }
                _item.IsIncentivable = value;
                OnPropertyChanged("IsIncentivable");
            }
        }

        public bool IsLowStockAlert
        {
            get
            {
                return _item.IsLowStockAlert;
            }
            set
            {
                if (value == _item.IsLowStockAlert)
                {
                    return;
                }
                _item.IsLowStockAlert = value;
                OnPropertyChanged("IsLowStockAlert");
            }
        }

        public string MinQtyForLowStockAlertText
        {
            get
            {
                return _item.MinQtyForLowStockAlertText;
            }
            set
            {
                if (value == _item.MinQtyForLowStockAlertText)
                {
                    return;
                }
                _item.MinQtyForLowStockAlertText = value;
                OnPropertyChanged("MinQtyForLowStockAlertText");
            }
        }

        /// <summary>
        /// Name of the item's category; empty while none is set.
        /// </summary>
        public string CategoryName
        {
            get
            {
                if (_item.Category == null)
                {
                    return string.Empty;
                }
                return _item.Category.CategoryName;
            }
        }

        public double QuantityInStock
        {
            get
            {
                return _item.QuantityInStock;
            }
        }

        /// <summary>
        /// Null until the item is stored; the timestamps of an unsaved item are not shown.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get
            {
                if (IsNewItem)
                {
                    return null;
                }
                return _item.CreationDateTime;
            }
        }

        public DateTime? EditionDateTime
        {
            get
            {
                if (IsNewItem)
                {
                    return null;
                }
                return _item.EditionDateTime;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A new item starts in the firm's default category.
        /// </summary>
        public void SetDefaultValues()
        {
            if (IsNewItem && _item.Category == null)
            {
                Category defaultCategory = CurrentFirm.DefaultCategory;
                if (defaultCategory != null)
                {
                    _item.Category = _repositoryManager.CategoryRepository.GetCategory(defaultCategory.CategoryId);
                    OnPropertyChanged("CategoryName");
                }
            }
        }

        /// <summary>
        /// Validates the item and adds or updates it. When a stored item has moved to another
        /// category, its lots' variety rows are then rebuilt for that category. The dialog closes
        /// only when the repository stored the item; otherwise it stays open.
        /// </summary>
        public void Save()
        {
            List<string> errors = new List<string>();
            if (!_item.IsValid(ref errors))
            {
                string message = GlobalUtilities.CreateSingleString(errors);
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_ItemViewModel_CannotSave, StringResource.Error_Errors, message, StringResource.Close);
                return;
            }

            bool isSaved;
            if (IsNewItem)
            {
                isSaved = _repositoryManager.ItemRepository.AddItem(ref _item);
            }
            else
            {
                isSaved = _repositoryManager.ItemRepository.UpdateItem(_item);
                if (isSaved && _item.CategoryId != _storedCategoryId)
                {
                    MoveVarietyDistributionsToCategory();
                }
            }

            if (isSaved)
            {
                _storedCategoryId = _item.CategoryId;
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// The firm's categories, the default one included; choosing none keeps the category.
        /// </summary>
        public void ChooseCategory()
        {
            CategoryChoiceViewModel categoryChoiceViewModel = new CategoryChoiceViewModel(_repositoryManager, CurrentFirm);
            categoryChoiceViewModel.ParentViewModel = this;
            categoryChoiceViewModel.IncludeDefault = true;
            categoryChoiceViewModel.UpdateCategoryList();

            NavigationActions.ShowCategoryChoiceDialog(categoryChoiceViewModel);

            if (categoryChoiceViewModel.StateChanged && categoryChoiceViewModel.SelectedCategory != null)
            {
                _item.Category = categoryChoiceViewModel.SelectedCategory;
                OnPropertyChanged("CategoryName");
            }
            categoryChoiceViewModel.Dispose();
        }

        /// <summary>
        /// The item's lots of the current financial year, with the earlier years summed up by the
        /// lot list.
        /// </summary>
        public void ShowLots()
        {
            LotListViewModel lotListViewModel = new LotListViewModel(_repositoryManager);
            lotListViewModel.ParentViewModel = this;

            LotFilter lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
            lotFilter.ItemId = _item.ItemId;
            lotFilter.FYInfo = CurrentFirm.CurrentFYInfo;
            lotFilter.FromLotDate = CurrentFirm.CurrentFYInfo.StartDate;
            lotFilter.ToLotDate = CurrentFirm.CurrentFYInfo.StartDate.GetEndDateOfYear();

            lotListViewModel.SetDefaultFilter(lotFilter);
            lotListViewModel.ApplyFilter();

            if (!lotListViewModel.BackgroundWorker.IsCancelled)
            {
                NavigationActions.ShowLotListDialog(lotListViewModel);
            }
            lotListViewModel.Dispose();
        }

        /// <summary>
        /// Reads the item again, so lots added from the lot list are counted.
        /// </summary>
        public void ShowVarietyDistribution()
        {
            Item item = _repositoryManager.ItemRepository.GetItem(_item.ItemId);
            if (item == null)
            {
                return;
            }
            VarietyDistributionInItemViewModel varietyDistributionInItemViewModel = new VarietyDistributionInItemViewModel(ref item, _repositoryManager);
            varietyDistributionInItemViewModel.ParentViewModel = this;
            NavigationActions.ShowVarietyDistributionInItemDialog(varietyDistributionInItemViewModel);
            varietyDistributionInItemViewModel.Dispose();
        }

        /// <summary>
        /// For each lot, as when a category is deleted: new rows for the item's category are
        /// added, the lot's bill lines are moved onto the new variety row (or the new default row
        /// when the category has no features), and the old rows are deleted.
        /// </summary>
        private void MoveVarietyDistributionsToCategory()
        {
            Category newCategory = _repositoryManager.CategoryRepository.GetCategory(_item.CategoryId);
            Item item = _repositoryManager.ItemRepository.GetItem(_item.ItemId);
            if (newCategory == null || item == null)
            {
                return;
            }

            foreach (Lot lot in item.Lots)
            {
                List<long> oldItemVarietyDistributionDetailIds = new List<long>();
                List<long> itemVarietyDistributionDetailIdsToDelete = new List<long>();
                long newItemVarietyDistributionDetailId = 0;

                _repositoryManager.ItemVarietyDistributionDetailRepository
                    .CreateItemVarietyDistributionsToReferNewCategory(lot, newCategory, ref oldItemVarietyDistributionDetailIds, ref newItemVarietyDistributionDetailId, ref itemVarietyDistributionDetailIdsToDelete);

                foreach (long oldItemVarietyDistributionDetailId in oldItemVarietyDistributionDetailIds)
                {
                    if (oldItemVarietyDistributionDetailId > 0 && newItemVarietyDistributionDetailId > 0)
                    {
                        _repositoryManager.BillItemDetailRepository.UpdateBillItemDetails(oldItemVarietyDistributionDetailId, newItemVarietyDistributionDetailId);
                    }
                }

                foreach (long itemVarietyDistributionDetailId in itemVarietyDistributionDetailIdsToDelete)
                {
                    ItemVarietyDistributionDetail itemVarietyDistributionDetail = _repositoryManager.ItemVarietyDistributionDetailRepository.GetItemVarietyDistributionDetail(itemVarietyDistributionDetailId);
                    if (itemVarietyDistributionDetail != null)
                    {
                        _repositoryManager.ItemVarietyDistributionDetailRepository.DeleteItemVarietyDistributionDetail(itemVarietyDistributionDetail);
                    }
                }
            }
        }

        #endregion
    }
}
