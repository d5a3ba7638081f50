/*
 * Lists the purchases that match a PurchaseFilter and drills into the bills or lots behind a
 * chosen row. The constructor builds a PurchaseFilterViewModel on the same filter object,
 * SetDefaultFilter copies the caller's values into that object, and ApplyFilter runs the query on
 * a background worker while a progress display is shown. The worker fills PurchaseList and
 * recomputes the totals. ShowBills and ShowLots then build child list view models from the current
 * filter and open their dialogs. Firm, user and item context come from the parent view model,
 * looked up by its type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Report.DataSet;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class PurchaseViewModel : WorkspaceViewModel
    {
        public PurchaseViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;
            // _purchaseFilter already exists through its field initializer, so the filter view
            // model receives a live object that both sides share for the lifetime of this view
            // model.
            _purchaseFilterViewModel = new PurchaseFilterViewModel(ref _purchaseFilter, _repositoryManager);
            _purchaseFilterViewModel.ParentViewModel = this;
        }

        #region PROPERTIES
        public string TitleName
        {
            get { return StringResource.PurchaseListTitle; }
        }

        public Purchase SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Only UpdateTotals sets these, and it also raises their change notifications. The
        /// auto-properties do not notify on their own.
        /// </summary>
        public double TotalQuantity
        {
            get;
            set;
        }

        public double TotalAmount
        {
            get;
            set;
        }

        public AdvObservableCollection<Purchase> PurchaseList
        {
            get { return _purchaseList; }
            set
            {
                _purchaseList = value;
                OnPropertyChanged("PurchaseList");
            }
        }

        public Purchase SelectedPurchase
        {
            get { return _selectedPurchase; }
            set
            {
                _selectedPurchase = value;
                OnPropertyChanged("SelectedPurchase");
            }
        }

        public Item CurrentItem
        {
            get
            {
                // Dispatches on the parent's runtime type name, so a subclass of a listed type, or
                // any other parent, falls through to the exception.
                string parentType = ParentViewModel.GetType().Name;

                switch (parentType)
                {
                    case "LotViewModel":
                        return ((LotViewModel)ParentViewModel).CurrentItem;
                    case "LotListViewModel":
                        return ((LotListViewModel)ParentViewModel).CurrentItem;
                }

                throw new ArgumentNullException("CurrentItem");
            }
        }

        public PurchaseFilterViewModel PurchaseFilterViewModel
        {
            get { return _purchaseFilterViewModel; }
            set
            {
                _purchaseFilterViewModel = value;
                OnPropertyChanged("PurchaseFilterViewModel");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Only the three listed parent types are supported, and any other parent throws.
                // The parents handled here differ from those in CurrentItem, so no single parent
                // type serves both properties.
                string parentType = ParentViewModel.GetType().Name;

                switch (parentType)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)ParentViewModel).CurrentFirm;
                }

                throw new ArgumentNullException("CurrentFirm");
            }
        }

        public User CurrentUser
        {
            get
            {
                string parentType = ParentViewModel.GetType().Name;

                switch (parentType)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)ParentViewModel).CurrentUser;
                }

                throw new ArgumentNullException("CurrentUser");
            }
        }

        public ICommand ShowBillsCommand
        {
            get
            {
                // ShowBills casts the command parameter, so it must be an IList of Purchase rows.
                // CanShowBills keeps the command always enabled.
                return _showBillsCommand ??
                       (_showBillsCommand = new RelayCommand(param => ShowBills((IList)param), param => CanShowBills()));
            }
        }

        public ICommand ShowLotsCommand
        {
            get
            {
                return _showLotsCommand ??
                       (_showLotsCommand = new RelayCommand(param => ShowLots((IList)param), param => CanShowLots()));
            }
        }

        public ICommand PrintCommand
        {
            get { return _printCommand ?? (_printCommand = new RelayCommand(param => Print())); }
        }
        #endregion // PROPERTIES

        #region METHODS
        /// <summary>
        /// Runs as the worker's DoWork handler, and the repository receives the worker by ref.
        /// Progress is reported as 1 before the query and 100 after it. The list object is
        /// replaced, so the PurchaseList notification is what refreshes bindings, and the totals
        /// are then recomputed from the new list.
        /// </summary>
        public void UpdatePurchaseList(PurchaseFilter purchaseFilter)
        {
            if (_purchaseList != null)
            {
                _purchaseList.Clear();
            }

            BackgroundWorker.ReportProgress(1);
            _purchaseList = new AdvObservableCollection<Purchase>(_repositoryManager.LotRepository.GetPurchaseList(purchaseFilter, ref BackgroundWorker));
            BackgroundWorker.ReportProgress(100);
            OnPropertyChanged("PurchaseList");
            UpdateTotals();
        }

        public override void CancelProgress()
        {
            // Besides requesting cancellation, this sets IsCancelled. ShowBills and ShowLots read
            // that flag on child view models to skip showing their dialogs.
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.PurchaseList;
            // A new worker is created on each call, so handlers from an earlier run are not
            // attached twice. The worker starts before ShowProgress, so loading begins while the
            // progress display is up, and RunWorkerCompleted closes that display.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += (s, args) => UpdatePurchaseList(_purchaseFilter);
            BackgroundWorker.RunWorkerCompleted += (s, args) => CloseProgress();
            BackgroundWorker.ProgressChanged += (s, args) =>
                                                    {
                                                        progress.Indicator = args.ProgressPercentage;
                                                        UpdateProgress();
                                                    };
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        public void SetDefaultFilter(PurchaseFilter purchaseFilter)
        {
            // Copies into the existing filter instead of replacing it, because the filter view
            // model holds the same object. SetDefaultValues then initialises that view model's
            // selections.
            _purchaseFilter.CloneFrom(ref purchaseFilter);
            PurchaseFilterViewModel.SetDefaultValues();
            OnPropertyChanged("PurchaseFilterViewModel");
        }

        public void ShowBills(IList obj)
        {
            if (SelectedItem != null)
            {
                // Exactly one selected row is required. Zero or several rows show the
                // multiple-selection error, and a null SelectedItem shows the none-selected error.
                if (obj.Count == 1)
                {
                    Purchase purchase = (Purchase)obj[0];
                    BillListViewModel billListViewModel = new BillListViewModel(_repositoryManager);
                    billListViewModel.ParentViewModel = this;

                    // prepare the BillFilter
                    BillFilter billFilter = new BillFilter();
                    billFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    // The purchase dates pass through NullifyTimeComponant before they become bill
                    // dates, whereas ShowLots passes them on unchanged.
                    billFilter.FromBillDate = _purchaseFilter.FromPurchaseDate.NullifyTimeComponant();
                    billFilter.ToBillDate = _purchaseFilter.ToPurchaseDate.NullifyTimeComponant();
                    billFilter.Lots = _purchaseFilter.Lots;

                    // Set the flags false
                    billFilter.CanEditCategory = false;
                    billFilter.CanEditItem = false;
                    billFilter.CanEditItemCode = false;
                    billFilter.CanEditStaff = false;
                    billFilter.CanEditBillDate = false;
                    billFilter.CanEditBillNumber = false;

                    billListViewModel.SetDefaultFilter(billFilter);
                    // Mirrors the category and item chosen in this list's filter dialog into the
                    // bill filter dialog.
                    billListViewModel.BillFilterViewModel.SelectedCategory = PurchaseFilterViewModel.SelectedCategory;
                    billListViewModel.BillFilterViewModel.SelectedItem = PurchaseFilterViewModel.SelectedItem;

                    // The child dialog opens only if its load was not cancelled, and the child is
                    // disposed either way.
                    billListViewModel.ApplyFilter();
                    if (!billListViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowBillListDialog(billListViewModel);
                    }
                    billListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_PurchaseList_MultiplePurchaseListSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_PurchaseList_NoPurchaseListSelected, StringResource.Close);
            }
        }

        void ShowLots(IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    Purchase purchase = (Purchase)obj[0];
                    LotListViewModel lotListViewModel = new LotListViewModel(_repositoryManager);
                    lotListViewModel.ParentViewModel = this;

                    // prepare the lotfilter
                    LotFilter lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
                    lotFilter.ItemId = purchase.Item.ItemId;
                    lotFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    lotFilter.FromLotDate = _purchaseFilter.FromPurchaseDate;
                    lotFilter.ToLotDate = _purchaseFilter.ToPurchaseDate;
                    lotFilter.VendorIds = _purchaseFilter.VendorIds;
                    lotFilter.CanEditFromLotDate = false;
                    lotFilter.CanEditToLotDate = false;

                    lotListViewModel.SetDefaultFilter(lotFilter);
                    lotListViewModel.ApplyFilter();

                    if (!lotListViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowLotListDialog(lotListViewModel);
                    }
                    lotListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_PurchaseList_MultiplePurchaseListSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_PurchaseList_NoPurchaseListSelected, StringResource.Close);
            }
        }

        public void Print()
        {
            StoreAssistantDataSet storeAssistantCrDataSet = new StoreAssistantDataSet();
            // Each listed purchase becomes one row of the Purchases table holding item name, short
            // code, quantity and amount. The filled data set is then handed to the purchase list
            // report.
            foreach (Purchase purchase in PurchaseList)
            {
                var row = storeAssistantCrDataSet.Tables["Purchases"].NewRow();
                row["ItemName"] = purchase.Item.ItemName;
                row["ShortCode"] = purchase.Item.ShortCode;
                row["Quantity"] = purchase.Quantity;
                row["Amount"] = purchase.Amount;

                storeAssistantCrDataSet.Tables["Purchases"].Rows.Add(row);
            }

            this.NavigationActions.ShowPurchaseListReport(this, ref storeAssistantCrDataSet);
        }

        bool CanShowBills()
        {
            // Both checks return true, so the drill-down commands are never disabled, and
            // selection is validated inside ShowBills and ShowLots instead.
            return true;
        }

        bool CanShowLots()
        {
            return true;
        }

        void UpdateTotals()
        {
            // Sums are rounded to two decimals after adding: quantities 1.25 and 2.333 total
            // 3.583, which is stored as 3.58. An empty list gives 0 for both totals.
            TotalQuantity = Math.Round(_purchaseList.Sum(b => b.Quantity), 2);
            TotalAmount = Math.Round(_purchaseList.Sum(b => b.Amount), 2);
            OnPropertyChanged("TotalQuantity");
            OnPropertyChanged("TotalAmount");
        }
        #endregion // METHODS

        #region FIELDS
        private RelayCommand _showBillsCommand;

        private RelayCommand _showLotsCommand;

        private RelayCommand _printCommand;

        /// <summary>
        /// ShowBills and ShowLots test _selectedItem before acting. _selectedPurchase is exposed
        /// separately and is not read by this class's methods.
        /// </summary>
        private Purchase _selectedItem;

        private AdvObservableCollection<Purchase> _purchaseList = new AdvObservableCollection<Purchase>();

        private readonly RepositoryManager _repositoryManager;

        /// <summary>
        /// Shared with the filter view model and read by ApplyFilter, ShowBills and ShowLots. It is
        /// never reassigned after construction.
        /// </summary>
        private PurchaseFilter _purchaseFilter = new PurchaseFilter();

        private PurchaseFilterViewModel _purchaseFilterViewModel;

        private Purchase _selectedPurchase;
        #endregion // FIELDS
    }
}
