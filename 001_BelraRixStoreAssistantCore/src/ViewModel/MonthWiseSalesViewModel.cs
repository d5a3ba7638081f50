/*
 * Loads, totals, drills into and prints month-by-month sales figures for one firm. The constructor
 * passes the _monthWiseSalesFilter field by reference to a filter view model, and ApplyFilter
 * later reads that same field. ApplyFilter starts a fresh background worker whose DoWork runs
 * UpdateMonthWiseSalesList, which fetches rows from the bill repository, replaces the list and
 * recomputes rounded column totals. Each of the three drill-down commands builds a filter for a
 * child view model, bounded to the chosen month and carrying this filter's staff ids and lots,
 * then runs its filter, shows a dialog unless the child's worker was cancelled, and disposes the
 * child. Print copies each row into a data set table and passes it to the report view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Filter;
using System.Collections;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Acts as a workspace whose parent must be a MainWndViewModel whenever CurrentFirm or
    /// CurrentUser is read, and so whenever a drill-down command runs.
    /// </summary>
    public class MonthWiseSalesViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Starts as an empty collection so bindings and Print work before any load;
        /// UpdateMonthWiseSalesList swaps in a new instance rather than filling this one.
        /// </summary>
        private AdvObservableCollection<MonthWiseSales> _monthWiseSalesList = new AdvObservableCollection<MonthWiseSales>();
        private RelayCommand _showDayWiseDetailsCommand;
        private RelayCommand _showBillsCommand;
        private RelayCommand _showStaffWiseIncentivesCommand;
        private RelayCommand _printCommand;
        /// <summary>
        /// The one filter object for this view: passed by reference to the filter view model,
        /// overwritten in place by SetDefaultFilter and read by ApplyFilter and every drill-down.
        /// </summary>
        private MonthWiseSalesFilter _monthWiseSalesFilter = new MonthWiseSalesFilter();
        private MonthWiseSales _selectedItem;
        #endregion //Fields

        #region Ctor

        /// <summary>
        /// Throws ArgumentNullException for a null manager before any field is set, so no
        /// half-built filter view model is created.
        /// </summary>
        public MonthWiseSalesViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");

            _repositoryManager = repositoryManager;

            // The filter view model is created before its ParentViewModel is assigned, so nothing
            // it does during construction can rely on that parent.
            _monthWiseSalesFilterViewModel = new MonthWiseSalesFilterViewModel(ref _monthWiseSalesFilter, _repositoryManager);
            _monthWiseSalesFilterViewModel.ParentViewModel = this;

        }

        #endregion // Ctor

        #region Properties

        #region TitleName

        public string TitleName
        {
            get
            {
                return StringResource.MonthWiseSalesTitle;
            }
        }

        #endregion

        #region SelectedItem

        /// <summary>
        /// The drill-down methods use this only as a guard against an empty selection; the row they
        /// actually open comes from the command parameter.
        /// </summary>
        public MonthWiseSales SelectedItem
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

        #endregion

        #region TotalIncentives

        /// <summary>
        /// This total and the six after it raise no change notification of their own; UpdateTotals
        /// sets all seven and then raises the events itself.
        /// </summary>
        public double TotalNormalIncentive
        {
            get;
            set;
        }

        #endregion

        #region TotalSpecialIncentives

        public double TotalSpecialIncentive
        {
            get;
            set;
        }

        #endregion

        #region TotalSale

        public double TotalSale
        {
            get;
            set;
        }

        #endregion

        #region TotalTax

        public double TotalTax
        {
            get;
            set;
        }

        #endregion

        #region TotalDiscount

        public double TotalDiscount
        {
            get;
            set;
        }

        #endregion

        #region TotalExtraCharge

        public double TotalExtraCharge
        {
            get;
            set;
        }

        #endregion

        #region TotalNetSale

        public double TotalNetSale
        {
            get;
            set;
        }

        #endregion

        #region MonthWiseSalesList

        /// <summary>
        /// The setter raises MonthWiseSalesList, but UpdateMonthWiseSalesList assigns the field
        /// directly and raises the same event by hand.
        /// </summary>
        public AdvObservableCollection<MonthWiseSales> MonthWiseSalesList
        {
            get
            {
                return _monthWiseSalesList;
            }
            set
            {
                _monthWiseSalesList = value;
                base.OnPropertyChanged("MonthWiseSalesList");
            }
        }

        #endregion

        #region SelectedMonthWiseSales

        readonly RepositoryManager _repositoryManager;

        private MonthWiseSales _selectedMonthWiseSales;
        public MonthWiseSales SelectedMonthWiseSales
        {
            get
            {
                return _selectedMonthWiseSales;
            }
            set
            {
                _selectedMonthWiseSales = value;
                OnPropertyChanged("SelectedMonthWiseSales");
            }
        }

        #endregion

        #region CurrentItem

        /// <summary>
        /// Chooses the source by the runtime type's short Name, not its full name, and only for
        /// LotViewModel or LotListViewModel parents; any other parent type reaches the throw, and a
        /// null parent fails at GetType.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                Type currentViewParentType = ParentViewModel.GetType();

                switch (currentViewParentType.Name)
                {
                    case "LotViewModel":
                        return ((LotViewModel)ParentViewModel).CurrentItem;
                    case "LotListViewModel":
                        return ((LotListViewModel)ParentViewModel).CurrentItem;
                    default:
                        break;
                }

                // Reached for every parent type not matched above, so callers must not read
                // CurrentItem under a MainWndViewModel parent.
                throw new ArgumentNullException("CurrentItem");
            }
        }

        #endregion

        #region MonthWiseSalesFilterViewModel

        MonthWiseSalesFilterViewModel _monthWiseSalesFilterViewModel;
        public MonthWiseSalesFilterViewModel MonthWiseSalesFilterViewModel
        {
            get
            {
                return _monthWiseSalesFilterViewModel;
            }
            set
            {
                _monthWiseSalesFilterViewModel = value;
                OnPropertyChanged("MonthWiseSalesFilterViewModel");
            }
        }

        #endregion

        #region CurrentFirm

        public Firm CurrentFirm
        {
            get
            {
                // The cast throws InvalidCastException when the parent is any other view model
                // type.
                return ((MainWndViewModel)ParentViewModel).CurrentFirm;
            }
        }

        #endregion

        #region CurrentUser

        public User CurrentUser
        {
            get
            {
                return ((MainWndViewModel)ParentViewModel).CurrentUser;
            }
        }

        #endregion

        #region ShowDayWiseDetailsCommand

        /// <summary>
        /// Returns the command which opens the day wise sales of the selected month.
        /// </summary>
        public ICommand ShowDayWiseDetailsCommand
        {
            // Built once on first access and reused; the parameter is cast to IList, so the view
            // must pass the selected rows collection, whose items must be MonthWiseSales.
            get
            {
                if (_showDayWiseDetailsCommand == null)
                    _showDayWiseDetailsCommand = new RelayCommand(param => this.ShowDayWiseDetails((IList)param), param => this.CanShowDayWiseDetails());

                return _showDayWiseDetailsCommand;
            }
        }

        #endregion

        #region ShowBillsCommand

        /// <summary>
        /// Returns the command which opens the bills of the selected month.
        /// </summary>
        public ICommand ShowBillsCommand
        {
            // Same pattern as ShowDayWiseDetailsCommand: lazily created once, and the parameter
            // must be an IList of MonthWiseSales rows.
            get
            {
                if (_showBillsCommand == null)
                    _showBillsCommand = new RelayCommand(param => this.ShowBills((IList)param), param => this.CanShowBills());

                return _showBillsCommand;
            }
        }

        #endregion

        #region ShowStaffWiseDetailsCommand

        /// <summary>
        /// Returns the command which opens the staff wise incentives of the selected month.
        /// </summary>
        public ICommand ShowStaffWiseIncentivesCommand
        {
            // Lazily created once; the parameter must be an IList of MonthWiseSales rows, which
            // ShowStaffWiseIncentives checks for exactly one entry.
            get
            {
                if (_showStaffWiseIncentivesCommand == null)
                    _showStaffWiseIncentivesCommand = new RelayCommand(param => this.ShowStaffWiseIncentives((IList)param), param => this.CanShowStaffWiseIncentives());

                return _showStaffWiseIncentivesCommand;
            }
        }

        #endregion

        #region PrintCommand

        /// <summary>
        /// Returns the command which prints the month wise sales report.
        /// </summary>
        public ICommand PrintCommand
        {
            // Created with no can-execute delegate and ignores its parameter; Print always reads
            // the whole MonthWiseSalesList.
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand(param => this.Print());

                return _printCommand;
            }
        }

        #endregion

        #endregion // Properties

        #region Methods

        #region CancelProgress

        /// <summary>
        /// Both requests are needed: CancelAsync signals the running work, and the IsCancelled flag
        /// is what the drill-down callers read after ApplyFilter to skip showing a dialog. It acts
        /// on whichever worker ApplyFilter created last.
        /// </summary>
        public override void CancelProgress()
        {
            this.BackgroundWorker.CancelAsync();
            this.BackgroundWorker.IsCancelled = true;
        }

        #endregion

        #region UpdateMonthWiseSalesList

        /// <summary>
        /// Runs on the worker thread from ApplyFilter's DoWork handler. Clearing the old collection
        /// first empties anything bound to it, even if the repository call then fails.
        /// </summary>
        public void UpdateMonthWiseSalesList(MonthWiseSalesFilter monthWiseSalesFilter)
        {
            if (_monthWiseSalesList != null)
                _monthWiseSalesList.Clear();

            // Progress goes 1 then 100 around the fetch; the worker is passed by reference into
            // the repository call between them.
            BackgroundWorker.ReportProgress(1);

            _monthWiseSalesList = new AdvObservableCollection<MonthWiseSales>(_repositoryManager.BillRepository.GetMonthWiseSalesList(monthWiseSalesFilter, ref this.BackgroundWorker));

            BackgroundWorker.ReportProgress(100);

            // Needed because the field was replaced without going through the MonthWiseSalesList
            // setter; without it bound views keep showing the cleared old collection.
            this.OnPropertyChanged("MonthWiseSalesList");

            // Totals are computed from the new list only after it is assigned, so they always
            // match the rows just loaded.
            UpdateTotals();
        }

        #endregion // UpdateMonthWiseSalesList

        #region ApplyFilter

        /// <summary>
        /// Creates a new worker on every call, so handlers from earlier calls are not attached
        /// again. All three handlers are wired before RunWorkerAsync, and progress is reset to 0 so
        /// a rerun starts from an empty indicator.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.SalesList;

            BackgroundWorker = new AdvBackgroundWorker();
            // Reset explicitly so a cancellation from an earlier run cannot make drill-down
            // callers skip their dialog on this run.
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;

            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateMonthWiseSalesList(this._monthWiseSalesFilter);
            };

            // Closes the progress display whether the work finished, failed or was cancelled,
            // since this handler does not inspect args.
            BackgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                this.CloseProgress();
            };

            // Mirrors each ReportProgress value into the indicator, so with
            // UpdateMonthWiseSalesList it shows 1 and then 100.
            BackgroundWorker.ProgressChanged += (s, args) =>
            {
                this.progress.Indicator = args.ProgressPercentage;
                this.UpdateProgress();
            };

            BackgroundWorker.RunWorkerAsync();

            // Called after the worker has already started, so the work may report progress or even
            // complete before the progress display opens.
            ShowProgress(this);
        }

        #endregion // ApplyFilter

        #region SetDefaultFilter

        /// <summary>
        /// Copies values into the existing filter object instead of replacing the reference, so
        /// anything holding the same reference from the constructor sees the new values; the filter
        /// view model then refreshes its defaults from it.
        /// </summary>
        public void SetDefaultFilter(MonthWiseSalesFilter monthWiseSalesFilter)
        {
            _monthWiseSalesFilter.CloneFrom(ref monthWiseSalesFilter);
            this.MonthWiseSalesFilterViewModel.SetDefaultValues();
            this.OnPropertyChanged("MonthWiseSalesFilterViewModel");
        }

        #endregion // SetDefaultFilter

        #region ShowDayWiseDetails

        /// <summary>
        /// Requires both a selected item and exactly one row in the parameter; otherwise it only
        /// shows the matching error message. The child's date range runs from the row's StartDate
        /// to the day GlobalUtilities.GetLastDayOfMonth returns for that StartDate, both with their
        /// time cleared.
        /// </summary>
        public void ShowDayWiseDetails(IList obj)
        {
            if (this.SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseSales selectedMonthWiseSales = (MonthWiseSales)obj[0];

                    DayWiseSalesViewModel dayWiseSalesViewModel = new DayWiseSalesViewModel(_repositoryManager);
                    dayWiseSalesViewModel.ParentViewModel = this;

                    DayWiseSalesFilter _dayWiseSalesFilter = new DayWiseSalesFilter();
                    _dayWiseSalesFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    _dayWiseSalesFilter.FromDayWiseSalesDate = selectedMonthWiseSales.StartDate.NullifyTimeComponant();
                    _dayWiseSalesFilter.ToDayWiseSalesDate = GlobalUtilities.GetLastDayOfMonth(selectedMonthWiseSales.StartDate).NullifyTimeComponant();
                    // Staff ids are copied item by item, so edits in the child filter leave this
                    // filter's list untouched; Lots is assigned directly with no such copy.
                    _dayWiseSalesFilter.StaffIds = _monthWiseSalesFilter.StaffIds.ItemWiseCopy();
                    _dayWiseSalesFilter.Lots = _monthWiseSalesFilter.Lots;
                    // Both date bounds are locked so the child view stays tied to the chosen
                    // month.
                    _dayWiseSalesFilter.CanEditFromDayWiseSalesDate = false;
                    _dayWiseSalesFilter.CanEditToDayWiseSalesDate = false;

                    dayWiseSalesViewModel.SetDefaultFilter(_dayWiseSalesFilter);

                    // These selections are assigned after SetDefaultFilter, so they are the last
                    // values written to the child's filter view model.
                    dayWiseSalesViewModel.DayWiseSalesFilterViewModel.SelectedStaff = this.MonthWiseSalesFilterViewModel.SelectedStaff;
                    dayWiseSalesViewModel.DayWiseSalesFilterViewModel.SelectedCategory = this.MonthWiseSalesFilterViewModel.SelectedCategory;
                    dayWiseSalesViewModel.DayWiseSalesFilterViewModel.SelectedItem = this.MonthWiseSalesFilterViewModel.SelectedItem;

                    dayWiseSalesViewModel.ApplyFilter();

                    // Relies on the IsCancelled flag of the child's worker being read after its
                    // ApplyFilter; when the load was cancelled the dialog is skipped.
                    if (!dayWiseSalesViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowDayWiseSalesDialog(dayWiseSalesViewModel);
                    }

                    // Runs whether or not the dialog was shown, so the child is disposed on every
                    // path past the checks.
                    dayWiseSalesViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_MultipleMonthWiseSalesSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_NoMonthWiseSalesSelected, StringResource.Close);
            }
        }

        #endregion // ShowDayWiseDetails

        #region ShowBills

        /// <summary>
        /// Same checks and month range as ShowDayWiseDetails, but the child is a BillListViewModel
        /// held in a variable named dayWiseSalesViewModel.
        /// </summary>
        public void ShowBills(IList obj)
        {
            if (this.SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseSales selectedMonthWiseSales = (MonthWiseSales)obj[0];

                    BillListViewModel dayWiseSalesViewModel = new BillListViewModel(_repositoryManager);
                    dayWiseSalesViewModel.ParentViewModel = this;

                    BillFilter _billFilter = new BillFilter();
                    _billFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    _billFilter.FromBillDate = selectedMonthWiseSales.StartDate.NullifyTimeComponant();
                    _billFilter.ToBillDate = GlobalUtilities.GetLastDayOfMonth(selectedMonthWiseSales.StartDate).NullifyTimeComponant();
                    _billFilter.StaffIds = _monthWiseSalesFilter.StaffIds.ItemWiseCopy();
                    _billFilter.Lots = _monthWiseSalesFilter.Lots;
                    // Every bill filter field set here is locked so the bill list cannot move
                    // outside the chosen month, staff and item scope.
                    _billFilter.CanEditCategory = false;
                    _billFilter.CanEditItem = false;
                    _billFilter.CanEditItemCode = false;
                    _billFilter.CanEditStaff = false;
                    _billFilter.CanEditBillDate = false;
                    _billFilter.CanEditBillNumber = false;

                    dayWiseSalesViewModel.SetDefaultFilter(_billFilter);

                    dayWiseSalesViewModel.BillFilterViewModel.SelectedStaff = this.MonthWiseSalesFilterViewModel.SelectedStaff;
                    dayWiseSalesViewModel.BillFilterViewModel.SelectedCategory = this.MonthWiseSalesFilterViewModel.SelectedCategory;
                    dayWiseSalesViewModel.BillFilterViewModel.SelectedItem = this.MonthWiseSalesFilterViewModel.SelectedItem;

                    dayWiseSalesViewModel.ApplyFilter();

                    // The bill dialog opens only if the child's load was not cancelled; the child
                    // is disposed afterwards in either case.
                    if (!dayWiseSalesViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowBillListDialog(dayWiseSalesViewModel);
                    }

                    dayWiseSalesViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_MultipleMonthWiseSalesSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_NoMonthWiseSalesSelected, StringResource.Close);
            }
        }

        #endregion // ShowBills

        #region ShowStaffWiseIncentives

        /// <summary>
        /// Same selection checks as the other drill-downs, but the date range ends at the row's
        /// EndDate rather than a date computed from StartDate.
        /// </summary>
        public void ShowStaffWiseIncentives(IList obj)
        {
            if (this.SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseSales selectedMonthWiseSales = (MonthWiseSales)obj[0];

                    StaffWiseIncentiveViewModel staffWiseIncentiveViewModel = new StaffWiseIncentiveViewModel(_repositoryManager);
                    staffWiseIncentiveViewModel.ParentViewModel = this;

                    StaffWiseIncentiveFilter _staffWiseIncentiveFilter = new StaffWiseIncentiveFilter();
                    _staffWiseIncentiveFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    _staffWiseIncentiveFilter.FromStaffWiseIncentiveDate = selectedMonthWiseSales.StartDate.NullifyTimeComponant();
                    // Unlike the day-wise and bill drill-downs, the upper bound comes from the
                    // row's own EndDate, with its time cleared.
                    _staffWiseIncentiveFilter.ToStaffWiseIncentiveDate = selectedMonthWiseSales.EndDate.NullifyTimeComponant();
                    _staffWiseIncentiveFilter.StaffIds = _monthWiseSalesFilter.StaffIds.ItemWiseCopy();
                    _staffWiseIncentiveFilter.Lots = _monthWiseSalesFilter.Lots;
                    _staffWiseIncentiveFilter.CanEditCategory = false;
                    _staffWiseIncentiveFilter.CanEditItem = false;
                    _staffWiseIncentiveFilter.CanEditStaff = false;
                    _staffWiseIncentiveFilter.CanEditFromStaffWiseIncentiveDate = false;
                    _staffWiseIncentiveFilter.CanEditToStaffWiseIncentiveDate = false;

                    staffWiseIncentiveViewModel.SetDefaultFilter(_staffWiseIncentiveFilter);

                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedStaff = this.MonthWiseSalesFilterViewModel.SelectedStaff;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedCategory = this.MonthWiseSalesFilterViewModel.SelectedCategory;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedItem = this.MonthWiseSalesFilterViewModel.SelectedItem;

                    staffWiseIncentiveViewModel.ApplyFilter();

                    // Shows the incentive dialog only when the child's load completed without
                    // cancellation, then disposes the child either way.
                    if (!staffWiseIncentiveViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowStaffWiseIncentiveDialog(staffWiseIncentiveViewModel);
                    }

                    staffWiseIncentiveViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_MultipleMonthWiseSalesSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseSales_List_NoMonthWiseSalesSelected, StringResource.Close);
            }
        }

        #endregion // ShowStaffWiseIncentives

        #region Print

        /// <summary>
        /// Writes one row per loaded month with unrounded values; the column names must match those
        /// of the data set's MonthWiseSales table, or the row indexers throw. With an empty list
        /// the report receives an empty table, and the computed totals are not written.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet storeAssistantDataSet = new StoreAssistantDataSet();

            foreach (MonthWiseSales monthWiseSale in MonthWiseSalesList)
            {
                System.Data.DataRow newMonthWiseSaleRow = storeAssistantDataSet.Tables["MonthWiseSales"].NewRow();

                // The Month column takes the row's display text, not its StartDate.
                newMonthWiseSaleRow["Month"] = monthWiseSale.DateText;
                newMonthWiseSaleRow["Sale"] = monthWiseSale.Sale;
                newMonthWiseSaleRow["Tax"] = monthWiseSale.Tax;
                newMonthWiseSaleRow["Discount"] = monthWiseSale.Discount;
                newMonthWiseSaleRow["ExtraCharge"] = monthWiseSale.ExtraCharge;
                newMonthWiseSaleRow["Incentive"] = monthWiseSale.NormalIncentive;
                newMonthWiseSaleRow["SpecialIncentive"] = monthWiseSale.SpecialIncentive;
                newMonthWiseSaleRow["NetSale"] = monthWiseSale.NetSale;

                storeAssistantDataSet.Tables["MonthWiseSales"].Rows.Add(newMonthWiseSaleRow);
            }

            NavigationActions.ShowMonthWiseSalesListReport(this, ref storeAssistantDataSet);
        }
        #endregion // Print

        #region CanShowDayWiseDetails

        /// <summary>
        /// This and the two checks below always return true, so the commands stay enabled;
        /// selection problems are reported by the Show methods as error messages instead.
        /// </summary>
        private bool CanShowDayWiseDetails()
        {
            return true;
        }

        #endregion

        #region CanShowBills

        private bool CanShowBills()
        {
            return true;
        }

        #endregion

        #region CanShowStaffWiseIncentives

        private bool CanShowStaffWiseIncentives()
        {
            return true;
        }

        #endregion

        #region UpdateTotals

        /// <summary>
        /// Sums each column over the current list and rounds to two decimal places with
        /// Math.Round's default midpoint handling; for example Sale values 10.126 and 5.2 sum to
        /// 15.326, stored as 15.33. An empty list gives 0 for every total. It runs on the worker
        /// thread when called from UpdateMonthWiseSalesList.
        /// </summary>
        private void UpdateTotals()
        {
            this.TotalSale =  Math.Round( _monthWiseSalesList.Sum(b => b.Sale),2);
            this.TotalTax =  Math.Round( _monthWiseSalesList.Sum(b => b.Tax),2);
            this.TotalDiscount =  Math.Round( _monthWiseSalesList.Sum(b => b.Discount),2);
            this.TotalExtraCharge =  Math.Round( _monthWiseSalesList.Sum(b => b.ExtraCharge),2);
            this.TotalNormalIncentive =  Math.Round( _monthWiseSalesList.Sum(b => b.NormalIncentive),2);
            this.TotalSpecialIncentive =  Math.Round( _monthWiseSalesList.Sum(b => b.SpecialIncentive),2);
            this.TotalNetSale =  Math.Round( _monthWiseSalesList.Sum(b => b.NetSale),2);

            // Needed because the totals are auto-properties; without these events bound views keep
            // the previous totals.
            OnPropertyChanged("TotalSale");
            OnPropertyChanged("TotalTax");
            OnPropertyChanged("TotalDiscount");
            OnPropertyChanged("TotalExtraCharge");
            OnPropertyChanged("TotalNormalIncentive");
            OnPropertyChanged("TotalSpecialIncentive");
            OnPropertyChanged("TotalNetSale");
        }

        #endregion

        #endregion
    }
}
