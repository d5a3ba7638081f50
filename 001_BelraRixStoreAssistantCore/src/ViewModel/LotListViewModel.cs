/*
 * Backs a lot list workspace opened under an item or a purchase view model. It loads the current
 * item's lots on a background worker, sorts them, puts summary entries for earlier FYInfo periods
 * at the top, and keeps running totals of ordered, sold and in-stock quantities. The filter object
 * is shared by reference with a LotFilterViewModel, so ApplyFilter reloads with whatever that view
 * model has set. Commands open dialogs to create, edit, show barcodes for or print lots, and a
 * two-step confirmed delete removes dependent records before the lot. Repository events for added,
 * updated and deleted lots patch the list in place and recompute the totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class LotListViewModel : WorkspaceViewModel
    {
        #region Fields

        private readonly RepositoryManager _repositoryManager;
        /// <summary>
        /// The same object is handed by ref to the filter view model and read by ApplyFilter, so it
        /// must be updated in place (see SetDefaultFilter) rather than replaced.
        /// </summary>
        private LotFilter _lotFilter;
        private LotFilterViewModel _lotFilterViewModel;
        /// <summary>
        /// Bound list. After a reload it holds the earlier-period FYLotCollection entries first,
        /// then the sorted lots for the filter.
        /// </summary>
        private AdvObservableCollection<Lot> _lots = new AdvObservableCollection<Lot>();
        private Lot _selectedItem;
        private RelayCommand _newLotCommand;
        private RelayCommand _editLotCommand;
        private RelayCommand _deleteLotCommand;
        private RelayCommand _barcodeCommand;
        private RelayCommand _printCommand;

        #endregion

        #region Constructors

        public LotListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // These subscriptions let the list and totals follow changes made through any view
            // model that shares this repository manager, including the lot dialogs opened from
            // here.
            _repositoryManager.LotRepository.LotAdded +=
                (sender, e) => OnLotAddition(sender, e);
            _repositoryManager.LotRepository.LotUpdated +=
                (sender, e) => OnLotUpdated(sender, e);
            _repositoryManager.LotRepository.LotDeleted +=
                (sender, e) => OnLotDeleted(sender, e);

            // The ExcludeHidden setting seeds the filter's initial state.
            _lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
            _lotFilterViewModel = new LotFilterViewModel(ref _lotFilter, _repositoryManager);
            _lotFilterViewModel.ParentViewModel = this;
            // The field was assigned directly, bypassing the property setter, so the change
            // notification is raised here.
            OnPropertyChanged("LotFilterViewModel");
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand NewLotCommand
        {
            get
            {
                if (_newLotCommand == null)
                {
                    _newLotCommand =
                        new RelayCommand(param => this.NewLot());
                }
                return _newLotCommand;
            }
        }

        /// <summary>
        /// The command parameter is cast to IList and is expected to be the view's current
        /// selection. The same holds for the delete and barcode commands.
        /// </summary>
        public ICommand EditLotCommand
        {
            get
            {
                if (_editLotCommand == null)
                {
                    _editLotCommand =
                        new RelayCommand(param => this.EditLot((IList)param),
                            param => this.CanEdit());
                }
                return _editLotCommand;
            }
        }

        public ICommand DeleteLotCommand
        {
            get
            {
                if (_deleteLotCommand == null)
                {
                    _deleteLotCommand =
                        new RelayCommand(param => this.DeleteLot((IList)param),
                            param => this.CanDelete());
                }
                return _deleteLotCommand;
            }
        }

        public ICommand BarcodeCommand
        {
            get
            {
                if (_barcodeCommand == null)
                {
                    _barcodeCommand =
                        new RelayCommand(param => this.ShowBarcodes((IList)param),
                            param => this.CanShowBarcodes());
                }
                return _barcodeCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand =
                        new RelayCommand(param => this.Print());
                }
                return _printCommand;
            }
        }

        #endregion

        #region ViewModel Properties

        public AdvObservableCollection<Lot> LotList
        {
            get { return _lots; }
            set
            {
                _lots = value;
                base.OnPropertyChanged("LotList");
            }
        }

        /// <summary>
        /// The parent is picked by its exact runtime type name, so only ItemViewModel and
        /// PurchaseViewModel parents are accepted. Any other type, including a subclass with
        /// another name, makes the getter throw.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "ItemViewModel":
                        return ((ItemViewModel)ParentViewModel).CurrentFirm;
                    case "PurchaseViewModel":
                        return ((PurchaseViewModel)ParentViewModel).CurrentFirm;
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                switch (ParentViewModel.GetType().Name)
                {
                    case "ItemViewModel":
                        return ((ItemViewModel)ParentViewModel).CurrentUser;
                    case "PurchaseViewModel":
                        return ((PurchaseViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public Item CurrentItem
        {
            get
            {
                // Under the purchase list, the item is that of the purchase the list was opened for.
                if (ParentViewModel is PurchaseViewModel)
                {
                    // Throws if the purchase view model has no selected item.
                    return ((PurchaseViewModel)ParentViewModel).SelectedItem.Item;
                }
                // For any parent other than a PurchaseViewModel, the cast assumes an ItemViewModel
                // and throws InvalidCastException otherwise.
                return ((ItemViewModel)ParentViewModel).CurrentItem;
            }
        }

        public string TitleName
        {
            get { return StringResource.LotList; }
        }

        public Lot SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public LotFilterViewModel LotFilterViewModel
        {
            get { return _lotFilterViewModel; }
            set
            {
                _lotFilterViewModel = value;
                OnPropertyChanged("LotFilterViewModel");
            }
        }

        /// <summary>
        /// These plain auto-properties raise no change notification themselves. UpdateTotals sets
        /// them and then raises the notifications explicitly.
        /// </summary>
        public double TotalQuantityOrdered { get; set; }

        public double TotalQuantitySold { get; set; }

        public double TotalQuantityInStock { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// All three guards return true, so the edit, delete and barcode commands are always
        /// enabled. Selection checks happen inside the action methods instead.
        /// </summary>
        private bool CanEdit()
        {
            return true;
        }

        private bool CanDelete()
        {
            return true;
        }

        private bool CanShowBarcodes()
        {
            return true;
        }
        
        /// <summary>
        /// Inserts one summary entry per FYInfo of the current firm that is neither equal to nor
        /// later than the firm's current FYInfo. Insertion advances an index from 0, so the entries
        /// keep the repository's order at the top of the list. For example, with periods A &lt; B
        /// &lt; C and C current, A goes to index 0, B to index 1, and the loaded lots follow.
        /// </summary>
        private void AddFromPreviousFY()
        {
            if (CurrentFirm != null)
            {
                FYInfoFilter fyInfoFilter = new FYInfoFilter();
                fyInfoFilter.FirmId = CurrentFirm.FirmId;
                ObservableCollection<FYInfo> fyInfos =
                    new ObservableCollection<FYInfo>(_repositoryManager.FYInfoRepository.GetFYInfos(fyInfoFilter));

                int i = 0;
                foreach (FYInfo fyInfo in fyInfos)
                {
                    if (!fyInfo.Equals(CurrentFirm.CurrentFYInfo) && !(fyInfo > CurrentFirm.CurrentFYInfo))
                    {
                        FYInfo safeLatestFyInfo = fyInfo;
                        // The copy is passed by ref, so the loop variable itself is not passed by
                        // reference.
                        FYLotCollection fyLotCollection = new FYLotCollection(CurrentItem.ItemId, ref safeLatestFyInfo);
                        _lots.Insert(i, fyLotCollection);
                        ++i;
                    }
                }
            }
        }

        private void UpdateTotals()
        {
            // Rounds to two decimals to hide floating-point noise, e.g. 0.1 + 0.2 gives
            // 0.30000000000000004 and is shown as 0.3. The sums include the earlier-year summary
            // entries, whose quantities are their year's sums, as the grid shows them.
            TotalQuantityOrdered = Math.Round(_lots.Sum(b => b.QuantityOrderedTemp), 2);
            TotalQuantitySold = Math.Round(_lots.Sum(b => b.QuantitySold), 2);
            TotalQuantityInStock = Math.Round(_lots.Sum(b => b.QuantityInStock), 2);

            // Without these calls the view would not see the new totals.
            OnPropertyChanged("TotalQuantityOrdered");
            OnPropertyChanged("TotalQuantitySold");
            OnPropertyChanged("TotalQuantityInStock");
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// This both requests cancellation on the worker and sets its IsCancelled flag.
        /// UpdateLotList passes the same worker by ref into GetLots.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void NewLot()
        {
            Lot newLot = new Lot();
            // The new lot belongs to the firm's current FYInfo and the current item.
            newLot.FYInfo = CurrentFirm.CurrentFYInfo;
            newLot.Item = CurrentItem;
            newLot.SetDefaultValues();

            LotViewModel newLotViewModel = new LotViewModel(ref newLot, _repositoryManager);
            newLotViewModel.ParentViewModel = this;
            newLotViewModel.SetDefaultValues();
            // This is set after the view model's defaults, so the lot ends up with the current
            // item's id whatever those defaults did.
            newLot.ItemId = CurrentItem.ItemId;

            // The list is not changed here. A saved lot reaches the list when the repository
            // raises LotAdded, handled by OnLotAddition.
            NavigationActions.ShowLotDetailsDialog(newLotViewModel);
            // The dialog's view model is disposed once the dialog call returns.
            newLotViewModel.Dispose();
        }

        public void EditLot(IList obj)
        {
            if (SelectedItem != null)
            {
                // Any selection count other than exactly one shows the multiple-selection error.
                if (obj.Count == 1)
                {
                    // The lot is fetched again from the repository by LotId rather than using the
                    // grid's row object.
                    Lot selectedLot = _repositoryManager.LotRepository.GetLot(((Lot)obj[0]).LotId);
                    LotViewModel creditViewModel = new LotViewModel(ref selectedLot, _repositoryManager);
                    creditViewModel.ParentViewModel = this;
                    creditViewModel.SetDefaultValues();
                    NavigationActions.ShowLotDetailsDialog(creditViewModel);
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_MultipleLotSelected,
                       StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_NoLotSelected,
                    StringResource.Close);
            }
        }

        /// <summary>
        /// Runs inside the worker's DoWork, started by ApplyFilter. The bound collection is cleared
        /// first. If there is no parent, the list stays empty and no reload happens.
        /// </summary>
        public void UpdateLotList(LotFilter lotFilter)
        {
            if (_lots != null)
            {
                _lots.Clear();
            }

            if (ParentViewModel != null)
            {
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }

                BackgroundWorker.ReportProgress(1);
                // This replaces the collection instance and bypasses the LotList setter, which is
                // why LotList is raised explicitly below.
                _lots = new AdvObservableCollection<Lot>(_repositoryManager.LotRepository.GetLots(lotFilter,
                    ref BackgroundWorker));
                // Sorting happens before AddFromPreviousFY, so the earlier-period entries stay at
                // the top and are not sorted in among the lots.
                _lots.BubbleSort();

                AddFromPreviousFY();

                BackgroundWorker.ReportProgress(100);

                OnPropertyChanged("LotList");
                // Totals are recomputed last, so they include both the loaded lots and the
                // earlier-period entries.
                UpdateTotals();
            }
        }

        /// <summary>
        /// The selection is copied up front, so the dialogs and the worker below read a fixed list
        /// rather than the live view selection.
        /// </summary>
        public void DeleteLot(IList obj)
        {
            List<Lot> lotsToDelete = new List<Lot>();
            foreach (Lot selectedLot in obj)
            {
                lotsToDelete.Add(selectedLot);
            }

            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    string itemsToDelete = "";

                    // Joins the lots' text with a comma and a new line between entries. With the
                    // single lot allowed here, the text is just that lot's ToString.
                    for (int i = 0; i < obj.Count; i++)
                    {
                        itemsToDelete += lotsToDelete[i].ToString();
                        if (i < obj.Count - 1)
                        {
                            itemsToDelete += GlobalUtilities.Comma;
                            itemsToDelete += GlobalUtilities.NewLine;
                        }
                    }

                    CustomMessageBoxHelper.MessageBoxResult result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Lot_Delete, StringResource.Selected_Lots, itemsToDelete);

                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        string message = StringResource.Lot_Delete_WithImplications1 + GlobalUtilities.NewLine +
                                         StringResource.Lot_Delete_WithImplications2 + GlobalUtilities.NewLine +
                                         StringResource.Lot_Delete_WithImplications3 + GlobalUtilities.NewLine;
                        // A second confirmation spells out the consequences before anything is
                        // deleted. Answering anything other than Yes at either prompt leaves the
                        // data unchanged.
                        result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Lot_Delete_WithImplications_Heading, StringResource.Implications, message);

                        if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                        {
                            BackgroundWorker = new AdvBackgroundWorker();
                            BackgroundWorker.IsCancelled = false;
                            BackgroundWorker.WorkerReportsProgress = true;
                            // This worker does not support cancellation, unlike the one in
                            // ApplyFilter.
                            BackgroundWorker.WorkerSupportsCancellation = false;
                            // Only the first selected lot is deleted, which matches the
                            // single-selection check above.
                            BackgroundWorker.DoWork += (s, args) => this.DeleteLot(lotsToDelete[0]);
                            BackgroundWorker.RunWorkerCompleted += (s, args) => this.CloseProgress();
                            BackgroundWorker.ProgressChanged += (s, args) =>
                                {
                                    progress.Indicator = args.ProgressPercentage;
                                    UpdateProgress();
                                };
                            BackgroundWorker.RunWorkerAsync();
                            // The worker is started before the progress display is shown.
                            ShowProgress(this);
                        }
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_MultipleLotSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_NoLotSelected, StringResource.Close);
            }
            lotsToDelete.Clear();
        }

        /// <summary>
        /// Runs on the worker and deletes in a fixed order: the lot's bill item details, then its
        /// item variety distribution details, then the lot itself. Each step runs only if the
        /// previous one reported success. A failed step shows the cannot-delete error and leaves
        /// the lot in place.
        /// </summary>
        private void DeleteLot(Lot lotToDelete)
        {
            bool success = true;
            try
            {
                AdvBackgroundWorker backgroundWorker = BackgroundWorker;
                if (backgroundWorker != null)
                {
                    progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.BillList;
                }

                // The lot is reloaded by id so that the dependent-record deletes receive the
                // repository's copy.
                Lot lot = _repositoryManager.LotRepository.GetLot(lotToDelete.LotId);
                if (lot != null)
                {
                    success = _repositoryManager.BillItemDetailRepository.DeleteBillItemDetails(ref lot,
                                                                                         ref backgroundWorker);
                }

                if (success)
                {
                    progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.ItemList;
                    success = _repositoryManager.ItemVarietyDistributionDetailRepository.DeleteItemVarietyDistributionDetails(ref lot,
                                                                                         ref backgroundWorker);

                    if (success)
                    {
                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Lot;
                            backgroundWorker.ReportProgress(0);
                        }

                        _repositoryManager.LotRepository.DeleteLot(lotToDelete);

                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Lot;
                            backgroundWorker.ReportProgress(100);
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_CanNotDelete, StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_CanNotDelete, StringResource.Close);
                }
            }
            catch (Exception exception)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_CanNotDelete,
                    StringResource.Error_Details,
                    exception.Message,
                    StringResource.Close);
            }
        }

        /// <summary>
        /// Every call creates a fresh worker that supports cancellation, so CancelProgress acts on
        /// the latest load. The DoWork handler reads _lotFilter at run time, so it uses the filter
        /// values current at that moment.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.LotList;

            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += (s, args) => this.UpdateLotList(_lotFilter);
            BackgroundWorker.RunWorkerCompleted += (s, args) => this.CloseProgress();
            BackgroundWorker.ProgressChanged += (s, args) =>
            {
                progress.Indicator = args.ProgressPercentage;
                UpdateProgress();
            };
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        /// <summary>
        /// The supplied filter's values are copied into the existing shared filter object, which
        /// keeps the filter view model's reference valid. That view model then refreshes its
        /// defaults from it.
        /// </summary>
        public void SetDefaultFilter(LotFilter lotFilter)
        {
            _lotFilter.CloneFrom(ref lotFilter);
            LotFilterViewModel.SetDefaultValues();
            OnPropertyChanged("LotFilterViewModel");
        }

        /// <summary>
        /// Each lot found by IndexOf (which uses Lot equality) is removed and reinserted at the
        /// same index. The collection therefore raises remove and add notifications, and the view
        /// redraws that row in its old position. Lots not in the list are ignored.
        /// </summary>
        public void UpdateLots(ref List<Lot> lotsToUpdate)
        {
            foreach (Lot copiedLot in lotsToUpdate)
            {
                int index = _lots.IndexOf(copiedLot);
                if (index > -1 && index < _lots.Count)
                {
                    _lots.Remove(copiedLot);
                    _lots.Insert(index, copiedLot);
                }
            }
        }

        /// <summary>
        /// Takes the same single-selection checks as EditLot and works on the lot as reloaded from
        /// the repository.
        /// </summary>
        public void ShowBarcodes(IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    Lot selectedLot = _repositoryManager.LotRepository.GetLot(((Lot)obj[0]).LotId);
                    BarcodeListViewModel barcodeListViewModel = new BarcodeListViewModel(_repositoryManager);
                    barcodeListViewModel.ParentViewModel = this;

                    int itemVariety = selectedLot.ItemVarietyDistributionDetails.Count;
                    List<ItemVarietyDistributionDetail> updatedDetails = null;
                    // With more than one variety detail, barcodes are shown for the non-default
                    // details only. With one or none, the default detail is used. For example, a
                    // default detail plus two variety details gives the two variety details, and a
                    // lone default detail gives that one.
                    if (itemVariety > 1)
                    {
                        updatedDetails = selectedLot.ItemVarietyDistributionDetails.Where(i => i.IsDefault == false).ToList();
                    }
                    else
                    {
                        updatedDetails = selectedLot.ItemVarietyDistributionDetails.Where(i => i.IsDefault == true).ToList();
                    }

                    barcodeListViewModel.UpdateBarcodeList(updatedDetails);
                    NavigationActions.ShowBarcodeDetailsDialog(barcodeListViewModel);
                    barcodeListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_MultipleLotSelected,
                       StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Lot_List_NoLotSelected,
                    StringResource.Close);
            }
        }

        public void Print()
        {
            var dataSet = new StoreAssistantDataSet();
            // Prints the list as currently shown, including the earlier-year summary entries with
            // their year's sums and averages.
            foreach (Lot lot in LotList)
            {
                // One row is added to the typed data set's "Lots" table per list entry. The price
                // and ordered-quantity columns take the Temp values, matching what the totals use.
                DataRow row2 = dataSet.Tables["Lots"].NewRow();
                row2["Date"] = lot.LotDateText;
                row2["PurchasePrice"] = lot.PurchasePriceTemp;
                row2["SellingPrice"] = lot.SellingPriceTemp;
                row2["Vendor"] = lot.VendorName;
                row2["QuantityOrdered"] = lot.QuantityOrderedTemp;
                row2["QuantityInStock"] = lot.QuantityInStock;
                row2["QuantitySold"] = lot.QuantitySold;

                dataSet.Tables["Lots"].Rows.Add(row2);
            }

            // The data set is handed to the report by ref.
            NavigationActions.ShowLotListReport(this, ref dataSet);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// New lots are appended at the end. The list is not re-sorted until the next reload.
        /// </summary>
        private void OnLotAddition(object sender, LotAddedEventArgs e)
        {
            _lots.Add(e.NewLot);
            UpdateTotals();
        }

        /// <summary>
        /// Removing and reinserting at the same index makes the view redraw the row. Setting
        /// SelectedItem then makes the updated row the selected one again. A lot not in the list is
        /// skipped, but the totals are still recomputed.
        /// </summary>
        private void OnLotUpdated(object sender, LotUpdatedEventArgs e)
        {
            int updatedIndex = this._lots.IndexOf(e.UpdatedLot);
            if (updatedIndex > -1 && updatedIndex < this._lots.Count)
            {
                this._lots.Remove(e.UpdatedLot);
                this._lots.Insert(updatedIndex, e.UpdatedLot);
                SelectedItem = _lots[updatedIndex];
            }
            UpdateTotals();
        }

        private void OnLotDeleted(object sender, LotDeletedEventArgs e)
        {
            // The lot is removed by Lot equality. If it is absent, nothing changes but the totals
            // are still recomputed.
            _lots.Remove(e.DeletedLot);
            UpdateTotals();
        }

        #endregion
    }
}
