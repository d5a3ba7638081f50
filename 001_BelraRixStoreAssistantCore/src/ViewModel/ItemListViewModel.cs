/*
 * Shows a firm's items in a list that can be filtered, and keeps that list current. ApplyFilter
 * starts a background worker whose UpdateItemList loads items through the repository, hides lot
 * purchase prices from non-administrators, applies the stock predicate and sorts. After that, the
 * repository's add, update and delete events patch the list in place without a reload. Edit and
 * delete first check the current user's rights and the selection before opening a dialog or
 * starting a background deletion. ParentViewModel must be set to one of three known parent types
 * first, because CurrentFirm and CurrentUser resolve through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// BackgroundWorker, progress, ShowProgress, UpdateProgress, CloseProgress and ParentViewModel
    /// are not declared here, so they come from WorkspaceViewModel.
    /// </summary>
    public class ItemListViewModel : WorkspaceViewModel
    {
        private readonly RepositoryManager _repositoryManager;

        Item _selectedItem = null;
        AdvObservableCollection<Item> _items = null;
        /// <summary>
        /// ApplyFilter loads with this instance, and the constructor hands it to
        /// ItemFilterViewModel. SetDefaultFilter copies into it instead of replacing it, so the
        /// same object stays in use.
        /// </summary>
        ItemFilter _itemFilter = new ItemFilter();
        ItemFilterViewModel _itemFilterViewModel = null;
        RelayCommand _newItemCommand = null;
        RelayCommand _editItemCommand = null;
        RelayCommand _deleteItemCommand = null;
        RelayCommand _printCommand = null;

        public ItemListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // These handlers keep the list in step with repository changes made elsewhere, such as
            // the item details dialog, so no full reload is needed.
            _repositoryManager.ItemRepository.ItemAdded += (sender, e) =>
            {
                OnItemAddition(sender, e);
            };

            _repositoryManager.ItemRepository.ItemUpdated += (sender, e) =>
            {
                OnItemUpdated(sender, e);
            };

            _repositoryManager.ItemRepository.ItemDeleted += (sender, e) =>
            {
                OnItemDeleted(sender, e);
            };

            // The list stays empty until ApplyFilter runs a load.
            _items = new AdvObservableCollection<Item>();
            _itemFilterViewModel = new ItemFilterViewModel(ref _itemFilter, _repositoryManager);
            _itemFilterViewModel.ParentViewModel = this;
            OnPropertyChanged("ItemFilterViewModel");
        }

        #region Properties

        /// <summary>
        /// The command is created on first access and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand NewItemCommand
        {
            get
            {
                if (_newItemCommand == null)
                {
                    _newItemCommand = new RelayCommand(param => this.NewItem());
                }
                return _newItemCommand;
            }
        }

        public ICommand EditItemCommand
        {
            get
            {
                if (_editItemCommand == null)
                {
                    // The command parameter is taken as the list of selected rows. CanEdit is the
                    // CanExecute check, so it queries CurrentUser, and therefore the parent,
                    // whenever the UI re-evaluates the command.
                    _editItemCommand = new RelayCommand(param => this.EditItem((IList)param),
                                                        param => this.CanEdit());
                }
                return _editItemCommand;
            }
        }

        public ICommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand(param => this.DeleteItem((IList)param),
                                                          param => this.CanDelete());
                }
                return _deleteItemCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(param => this.Print());
                }
                return _printCommand;
            }
        }


        public AdvObservableCollection<Item> ItemList
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                OnPropertyChanged("ItemList");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // The parent is matched by its runtime type name, so only these three exact
                // classes resolve. Any other parent type throws ArgumentNullException naming
                // CurrentFirm, and a null ParentViewModel fails at GetType.
                switch (ParentViewModel.GetType().Name)
                {
                    case "VendorViewModel":
                        return ((VendorViewModel)ParentViewModel).CurrentFirm;
                    case "CategoryViewModel":
                        return ((CategoryViewModel)ParentViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        public User CurrentUser
        {
            get
            {
                // Same dispatch as CurrentFirm. The user returned here decides every rights check
                // and whether purchase prices are zeroed on load.
                switch (ParentViewModel.GetType().Name)
                {
                    case "VendorViewModel":
                        return ((VendorViewModel)ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;
                    case "CategoryViewModel":
                        return ((CategoryViewModel)ParentViewModel).CurrentUser;
                }
                throw new ArgumentNullException("CurrentUser");
            }
        }

        public string TitleName
        {
            get
            {
                return StringResource.ItemList;
            }
        }

        public Item SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ItemFilterViewModel ItemFilterViewModel
        {
            get
            {
                return _itemFilterViewModel;
            }
            set
            {
                _itemFilterViewModel = value;
                OnPropertyChanged("ItemFilterViewModel");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used as the edit command's CanExecute. EditItem repeats the rights check itself, so a
        /// direct call is still guarded.
        /// </summary>
        bool CanEdit()
        {
            if (!CurrentUser.HasAdministrativeRights())
            {
                return false;
            }
            return true;
        }

        bool CanDelete()
        {
            if (!CurrentUser.HasAdministrativeRights())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets IsCancelled as well as calling CancelAsync. The progress dialog doesn't call it for
        /// the delete worker, which does not support cancellation.
        /// </summary>
        public override void CancelProgress()
        {
            // The loader is given BackgroundWorker by reference, so it is handed the flag set
            // below.
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        /// <summary>
        /// A fresh item gets defaults at both the model and the view model level before the dialog
        /// opens. The view model is disposed once ShowItemDetailsDialog returns. This list only
        /// gains the item through the ItemAdded handler.
        /// </summary>
        public void NewItem()
        {
            if (CurrentUser.HasAdministrativeRights())
            {
                Item item = new Item();
                item.SetDefaultValues();
                ItemViewModel itemViewModel = new ItemViewModel(ref item, _repositoryManager);
                itemViewModel.ParentViewModel = this;
                itemViewModel.SetDefaultValues();
                NavigationActions.ShowItemDetailsDialog(itemViewModel);
                itemViewModel.Dispose();
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, 
                                                     StringResource.Close);
            }
        }

        /// <summary>
        /// The checks run in order: administrative rights, then a current SelectedItem, then
        /// exactly one row in the selection. Each failure shows its own error message.
        /// </summary>
        public void EditItem(IList obj)
        {
            if (CurrentUser.HasAdministrativeRights())
            {
                if (SelectedItem != null)
                {
                    if (obj.Count == 1)
                    {
                        // The item is reloaded by its ItemId from the repository, so the dialog
                        // edits stored data rather than the row object bound in the list.
                        Item item = _repositoryManager.ItemRepository.GetItem(((Item)obj[0]).ItemId);
                        ItemViewModel itemViewModel = new ItemViewModel(ref item, _repositoryManager);
                        itemViewModel.ParentViewModel = this;
                        itemViewModel.SetDefaultValues();
                        NavigationActions.ShowItemDetailsDialog(itemViewModel);
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_List_MultipleItemSelected, 
                                                             StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_List_NoItemSelected, 
                                                         StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, 
                                                     StringResource.Close);
            }
        }

        /// <summary>
        /// Deletion needs rights, a selected item, exactly one selected row and two confirmations.
        /// It then runs DeleteItem(Item) on a background worker that reports progress but cannot be
        /// cancelled.
        /// </summary>
        public void DeleteItem(IList obj)
        {
            if (CurrentUser.HasAdministrativeRights())
            {
                // The selection is copied into a separate list, and the worker's DoWork lambda
                // reads the copy, not the bound IList.
                List<Item> itemsToDelete = new List<Item>();
                foreach (Item item in obj)
                {
                    itemsToDelete.Add(item);
                }
                if (SelectedItem != null)
                {
                    if (obj.Count == 1)
                    {
                        string message = "";
                        // With the single row that is allowed, the loop runs once and the message
                        // is just that item's ToString(). The comma and newline only go between
                        // entries when there are two or more.
                        int i = 0;
                        for (i = 0; i < obj.Count; i++)
                        {
                            message += itemsToDelete[i].ToString();
                            if (i < obj.Count - 1)
                            {
                                message += GlobalUtilities.Comma;
                                message += GlobalUtilities.NewLine;
                            }
                        }

                        CustomMessageBoxHelper.MessageBoxResult result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Item_Delete,
                                                                                                                     StringResource.Selected_Items,
                                                                                                                     message
                                                                                                                    );
                        if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                        {
                            // The second confirmation spells out the knock-on effects. Only a Yes
                            // to both prompts starts the deletion.
                            string msg2 = StringResource.Item_Delete_WithImplications1
                                                + GlobalUtilities.NewLine + StringResource.Item_Delete_WithImplications2 + GlobalUtilities.NewLine;
                            result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Item_Delete_WithImplications_Heading,
                                                                                StringResource.Implications,
                                                                                msg2
                                                                                );
                            if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                            {
                                BackgroundWorker = new AdvBackgroundWorker();
                                BackgroundWorker.IsCancelled = false;
                                BackgroundWorker.WorkerReportsProgress = true;
                                // Cancellation is left off, so the progress dialog does not offer
                                // to cancel this worker (see CancelProgress).
                                BackgroundWorker.WorkerSupportsCancellation = false;
                                BackgroundWorker.DoWork += (s, args) =>
                                {
                                    // Only the first entry is deleted, which matches the one-row
                                    // check above.
                                    DeleteItem(itemsToDelete[0]);
                                };

                                BackgroundWorker.RunWorkerCompleted += (s, args) =>
                                {
                                    CloseProgress();
                                };

                                BackgroundWorker.ProgressChanged += (s, args) =>
                                {
                                    progress.Indicator = args.ProgressPercentage;
                                    UpdateProgress();

                                };
                                BackgroundWorker.RunWorkerAsync();
                                ShowProgress(this);
                            }
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_List_MultipleItemSelected, 
                                                             StringResource.Close);
                    }

                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_List_NoItemSelected, 
                                                         StringResource.Close);
                }
                itemsToDelete.Clear();
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, 
                                                     StringResource.Close);
            }
        }

        /// <summary>
        /// The item is reloaded by ItemId, and each lot of it is fetched again. For each lot, its
        /// bill item details are removed first, then its variety distribution details, and then the
        /// lot itself. The item is deleted only if the last step that ran succeeded. Any exception
        /// is caught and shown as an error message rather than passed up to the worker.
        /// </summary>
        void DeleteItem(Item itemToDelete)
        {
            bool result = true;
            try
            {
                // The worker is copied into a local because the repository methods take it by ref
                // for progress reporting.
                AdvBackgroundWorker backgroundWorker = this.BackgroundWorker;
                Item item = _repositoryManager.ItemRepository.GetItem(itemToDelete.ItemId);
                if (item != null)
                {
                    #region Delete Lots of item

                    // A lot that cannot be fetched is skipped and leaves result unchanged. A
                    // failed detail deletion breaks out of the loop, so later lots are left
                    // untouched.
                    for (int i = 0; i < item.Lots.Count; i++)
                    {
                        Lot lot = _repositoryManager.LotRepository.GetLot(item.Lots[i].LotId);
                        if (lot != null)
                        {
                            if (backgroundWorker != null)
                            {
                                // Progress text is set before each step to name what is being
                                // updated or deleted.
                                progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.BillList;                                
                            }
                            result = _repositoryManager.BillItemDetailRepository.DeleteBillItemDetails(ref lot, ref backgroundWorker);
                            if (!result)
                            {
                                break;
                            }

                            progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.ItemList;
                            result = _repositoryManager.ItemVarietyDistributionDetailRepository.DeleteItemVarietyDistributionDetails(ref lot, ref backgroundWorker);
                            if (!result)
                            {
                                break;
                            }

                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.LotList;
                            // This outcome is not checked inside the loop. The next lot's steps
                            // overwrite result, and only the value left after the loop is tested
                            // below.
                            result = _repositoryManager.LotRepository.DeleteLot(lot);

                        }
                    }

                    #endregion

                    #region Delete Item

                    // Example: with two lots where every step succeeds, result ends true and the
                    // item is deleted. If the first lot's bill detail deletion returns false, the
                    // loop stops and the error below is shown instead.
                    if (result)
                    {
                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Item;
                            // The item deletion is bracketed by 0 and 100 percent reports. The
                            // ProgressChanged handler in DeleteItem(IList) turns these into
                            // indicator updates.
                            backgroundWorker.ReportProgress(0);
                        }
                        _repositoryManager.ItemRepository.DeleteItem(itemToDelete);
                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Item;
                            backgroundWorker.ReportProgress(100);
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_CanNotDelete, 
                                                             StringResource.Close);
                    }

                    #endregion
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_CanNotDelete, 
                                                         StringResource.Close);
                }
            }
            catch (Exception ex)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Item_CanNotDelete, 
                                                     StringResource.Error_Details, 
                                                     ex.Message,
                                                     StringResource.Close);
            }
        }

        /// <summary>
        /// Builds one "Items" report row per entry in the current ItemList, so the report shows the
        /// filtered and sorted view, not the whole repository. Each item's Category must be
        /// non-null for its name to be read.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet dataSet = new StoreAssistantDataSet();

            foreach (Item item in ItemList)
            {
                DataRow row = dataSet.Tables["Items"].NewRow();
                row["ItemName"] = item.ItemName;
                row["ShortCode"] = item.ShortCode;
                row["Category"] = item.Category.CategoryName;
                row["LatestPurchasePrice"] = item.LatestPurchasePrice;
                row["LatestSellingPrice"] = item.LatestSellingPrice;
                row["QuantityInStock"] = item.QuantityInStock;
                dataSet.Tables["Items"].Rows.Add(row);
            }

            NavigationActions.ShowItemListReport(this, ref dataSet);
        }

        /// <summary>
        /// Runs inside the DoWork of the worker created by ApplyFilter, whose progress reporting is
        /// enabled. If ParentViewModel is null, the method only clears the list.
        /// </summary>
        public void UpdateItemList(ItemFilter itemFilter)
        {
            if (_items != null)
            {
                _items.Clear();
            }
            if (ParentViewModel != null)
            {
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }

                BackgroundWorker.ReportProgress(1);
                // _items is replaced by a new collection, not refilled. The event handlers read
                // the field on each call, so they act on the new collection from here on.
                _items = new AdvObservableCollection<Item>(_repositoryManager.ItemRepository.GetItems(itemFilter, ref BackgroundWorker));
                // For users without administrative rights, every loaded lot's PurchasePrice is set
                // to 0 on the in-memory objects.
                if (!CurrentUser.HasAdministrativeRights())
                {
                    foreach (Item item in _items)
                    {
                        foreach (Lot lot in item.Lots)
                        {
                            lot.PurchasePrice = 0;
                        }
                    }
                }

                // The stock predicate comes from _itemFilter, not from the itemFilter argument. It
                // is applied in memory after loading, and the filtered items then replace the
                // collection again.
                if (_itemFilter.QuantityInStockPredicate != null)
                {
                    List<Item> items = _items.AsQueryable().Where(_itemFilter.QuantityInStockPredicate)
                                                  .Select(i => i).ToList();
                    _items = new AdvObservableCollection<Item>(items);
                }
                // The list is sorted after filtering, so the sort only covers the items that
                // remain.
                _items.BubbleSort();
                BackgroundWorker.ReportProgress(100);

                // The notice is raised after the collection has been swapped, so bindings pick up
                // the new instance.
                OnPropertyChanged("ItemList");
            }
        }

        /// <summary>
        /// Each call resets the progress display and builds a new cancellable worker. It runs
        /// UpdateItemList on the worker and shows the progress dialog after the work has started.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.ItemList;
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            // Cancellation is allowed here, unlike for the delete worker, so CancelProgress can
            // stop a long load.
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateItemList(_itemFilter);
            };

            BackgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                CloseProgress();
            };

            BackgroundWorker.ProgressChanged += (s, args) =>
            {
                progress.Indicator = args.ProgressPercentage;
                UpdateProgress();
            };
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        public void SetDefaultFilter(ItemFilter itemFilter)
        {
            // Copies into the existing _itemFilter instead of swapping the reference. The filter
            // view model then reloads its defaults from it.
            _itemFilter.CloneFrom(ref itemFilter);
            ItemFilterViewModel.SetDefaultValues();
            OnPropertyChanged("ItemFilterViewModel");
        }

        /// <summary>
        /// Each item found is removed and reinserted at the same index, so the observable
        /// collection raises change notifications and bound rows refresh. Example: an item at index
        /// 3 goes out and back in at index 3. Items not in the list give index -1 and are skipped.
        /// </summary>
        public void UpdateItems(ref List<Item> itemsToUpdate)
        {
            foreach (Item item in itemsToUpdate)
            {
                int i = _items.IndexOf(item);
                if (i > -1 && i < _items.Count)
                {
                    _items.Remove(item);
                    _items.Insert(i, item);
                }                            
            }            
        }

        void OnItemAddition(object sender, ItemAddedEventArgs e)
        {
            // New items are added at the end, even though a load sorts the list.
            _items.Add(e.NewItem);
        }

        /// <summary>
        /// Uses the same remove and reinsert step as UpdateItems. IndexOf and Remove use Item's
        /// equality, and the instance from the event ends up at index i. SelectedItem is then
        /// pointed at that row again.
        /// </summary>
        void OnItemUpdated(object sender, ItemUpdatedEventArgs e)
        {
            int i = _items.IndexOf(e.UpdatedItem);
            if (i > -1 && i < _items.Count)
            {
                _items.Remove(e.UpdatedItem);
                _items.Insert(i, e.UpdatedItem);
                SelectedItem = _items[i];
            }
        }

        void OnItemDeleted(object sender, ItemDeletedEventArgs e)
        {
            // Removing an item that is not in the list leaves the list unchanged.
            _items.Remove(e.DeletedItem);
        }

        #endregion
    }
}
