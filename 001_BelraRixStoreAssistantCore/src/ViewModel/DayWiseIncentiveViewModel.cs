/*
 * Builds a day-by-day incentive report for a firm and lets the user drill into one day's bills or
 * staff-wise incentives. ApplyFilter starts a background worker that asks the bill repository for
 * rows matching the shared filter, replaces the list and recomputes the footer totals. The filter
 * object is shared with a child filter view model created in the constructor, so the filter the
 * user edits is the one ApplyFilter reads. The drill-down commands build a one-day filter for a
 * child view model, run its load, show its dialog and dispose it. Print copies the loaded rows
 * into a report dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using System.Management;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Data;
using System.Collections;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class DayWiseIncentiveViewModel : WorkspaceViewModel
    {
        #region Fields

        #region Relay commands

        /// <summary>
        /// Commands are created lazily on first read of their properties and cached, so bindings
        /// always get the same instance.
        /// </summary>
        private RelayCommand _showBillsCommand;
        private RelayCommand _showStaffWiseIncentivesCommand;
        private RelayCommand _printCommand;

        #endregion

        private DayWiseIncentive _selectedItem;
        private AdvObservableCollection<DayWiseIncentive> _dayWiseIncentiveList = new AdvObservableCollection<DayWiseIncentive>();
        /// <summary>
        /// Shared filter. The constructor, ApplyFilter, SetDefaultFilter and both drill-down
        /// methods all read this one instance, so it must not be reassigned.
        /// </summary>
        DayWiseIncentiveFilter _dayWiseIncentiveFilter = new DayWiseIncentiveFilter();
        private readonly RepositoryManager _repositoryManager;

        DayWiseIncentiveFilterViewModel _dayWiseIncentiveFilterViewModel;

        #endregion

        #region Ctor
        public DayWiseIncentiveViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");

            _repositoryManager = repositoryManager;

            // The filter view model is handed this view model's own filter field by reference.
            // Setting it as the child's parent lets it reach back into this view model.
            _dayWiseIncentiveFilterViewModel = new DayWiseIncentiveFilterViewModel(ref _dayWiseIncentiveFilter, _repositoryManager);
            _dayWiseIncentiveFilterViewModel.ParentViewModel = this;
        }
        #endregion

        #region Properties
        public string TitleName
        {
            get
            {
                return Properties.StringResource.DayWiseIncentiveTitle;
            }
        }

        /// <summary>
        /// Gates only the drill-down commands, which refuse to run while it is null. The row they
        /// open is taken from the command parameter, not from this property.
        /// </summary>
        public DayWiseIncentive SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Footer totals are plain auto-properties with no change notification. UpdateTotals raises
        /// the notifications by hand after it sets them.
        /// </summary>
        public Double TotalSale { get; set; }
        public Double TotalIncentiveApplicableSale { get; set; }
        public Double TotalNormalIncentive { get; set; }
        public Double TotalSpecialIncentive { get; set; }
        public Double TotalIncentive { get; set; }

        public AdvObservableCollection<DayWiseIncentive> DayWiseIncentiveList
        {
            get { return _dayWiseIncentiveList; }
            set
            {
                _dayWiseIncentiveList = value;
                base.OnPropertyChanged("DayWiseIncentiveList");
            }
        }

        private DayWiseIncentive _selectedDayWiseIncentive;
        public DayWiseIncentive SelectedDayWiseIncentive
        {
            get
            {
                return _selectedDayWiseIncentive;
            }
            set
            {
                _selectedDayWiseIncentive = value;
                OnPropertyChanged("SelectedDayWiseIncentive");
            }
        }

        /// <summary>
        /// Resolves by the exact runtime type name of the parent, so a subclass of a listed type
        /// does not match. Any parent other than the two listed types throws ArgumentNullException.
        /// </summary>
        public Item CurrentItem
        {
            get
            {
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "LotViewModel":
                        return ((LotViewModel)ParentViewModel).CurrentItem;

                    case "LotListViewModel":
                        return ((LotListViewModel)ParentViewModel).CurrentItem;

                    default:
                        throw new ArgumentNullException("CurrentItem");
                }
            }
        }

        public DayWiseIncentiveFilterViewModel DayWiseIncentiveFilterViewModel
        {
            get { return _dayWiseIncentiveFilterViewModel; }
            set
            {
                _dayWiseIncentiveFilterViewModel = value;
                OnPropertyChanged("DayWiseIncentiveFilterViewModel");
            }
        }

        /// <summary>
        /// ShowBills and ShowStaffWiseIncentives read this for the fiscal-year info. The parent
        /// must be one of the three listed types, matched by exact type name; otherwise an
        /// ArgumentNullException is thrown at drill-down time.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentFirm;

                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentFirm;

                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;

                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentUser;

                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentUser;

                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;

                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }
        #endregion

        #region Commands

        #region ShowBillsCommand
        /// <summary>
        /// The command parameter is cast to IList, so the view must pass its selected-items
        /// collection. CanShowBills always returns true, so the selection is checked inside
        /// ShowBills instead.
        /// </summary>
        public ICommand ShowBillsCommand
        {
            get
            {
                if (_showBillsCommand == null)
                    _showBillsCommand = new RelayCommand
                    (
                        param => this.ShowBills((System.Collections.IList)param),
                        param => this.CanShowBills()
                    );

                return _showBillsCommand;
            }
        }
        #endregion

        #region ShowStaffWiseIncentivesCommand
        public ICommand ShowStaffWiseIncentivesCommand
        {
            get
            {
                if (_showStaffWiseIncentivesCommand == null)
                    _showStaffWiseIncentivesCommand = new RelayCommand
                    (
                        param => this.ShowStaffWiseIncentives((System.Collections.IList)param),
                        param => this.CanShowStaffWiseIncentives()
                    );

                return _showStaffWiseIncentivesCommand;
            }
        }
        #endregion

        #region PrintCommand
        /// <summary>
        /// Has no can-execute delegate, so Print may run with an empty list and then produce a
        /// report with no rows.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand
                    (
                        param => this.Print()
                    );

                return _printCommand;
            }
        }
        #endregion

        #endregion

        #region ViewModel Specific Methods
        /// <summary>
        /// Setting IsCancelled as well as requesting cancellation gives callers a flag to test
        /// after the load. ShowBills uses that flag on the child it creates to skip the dialog.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Runs inside the worker's DoWork handler. It clears the old collection first, so bound
        /// views empty while the query runs. It then replaces the field directly instead of going
        /// through the property setter, which is why the property-changed notification is raised
        /// explicitly. Progress is reported as 1 before the query and 100 after it, and the
        /// repository receives the worker by reference.
        /// </summary>
        public void UpdateDayWiseIncentiveList(DayWiseIncentiveFilter dayWiseIncentiveFilter)
        {
            if (_dayWiseIncentiveList != null)
                _dayWiseIncentiveList.Clear();
            BackgroundWorker.ReportProgress(1);

            _dayWiseIncentiveList = new AdvObservableCollection<DayWiseIncentive>(_repositoryManager.BillRepository.GetDayWiseIncentiveList(dayWiseIncentiveFilter, ref BackgroundWorker));

            BackgroundWorker.ReportProgress(100);

            OnPropertyChanged("DayWiseIncentiveList");

            // Totals must be recomputed after the new collection is in place, because they sum
            // over the field.
            UpdateTotals();
        }

        /// <summary>
        /// A fresh worker is created on every call, so handlers attached by earlier runs are not
        /// carried over. IsCancelled is reset so a previous cancel does not suppress the next
        /// result. The DoWork handler reads the shared filter field when it runs, not a copy taken
        /// at this point.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = Properties.StringResource.Loading + StoreAssistant.Core.GlobalUtilities.Space
                + Properties.StringResource.IncentiveList;

            // The base-class worker is replaced here. CancelProgress and
            // UpdateDayWiseIncentiveList then act on this new instance.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateDayWiseIncentiveList(_dayWiseIncentiveFilter);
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
            // The progress display is opened after RunWorkerAsync. The completion handler closes
            // it through CloseProgress.
            ShowProgress(this);
        }

        /// <summary>
        /// Copies the given values into the existing shared filter instead of assigning it.
        /// Assigning would break the link to the filter view model, which holds the same object.
        /// The filter view model then reloads its defaults from it.
        /// </summary>
        public void SetDefaultFilter(DayWiseIncentiveFilter dayWiseIncentiveFilter)
        {
            _dayWiseIncentiveFilter.CloneFrom(ref dayWiseIncentiveFilter);
            this.DayWiseIncentiveFilterViewModel.SetDefaultValues();
            OnPropertyChanged("DayWiseIncentiveFilterViewModel");
        }
        #endregion
        #region Command functions
        /// <summary>
        /// Requires SelectedItem to be non-null and exactly one row in the selection list;
        /// otherwise it shows an error and returns. The child filter is pinned to that row's date
        /// alone. For example, a row dated 5 March 14:30 gives From = To = 5 March with no time
        /// part.
        /// </summary>
        public void ShowBills(System.Collections.IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    DayWiseIncentive dayWiseIncentiveSelected = (DayWiseIncentive)obj[0];

                    BillListViewModel billListViewModel = new BillListViewModel(_repositoryManager);
                    billListViewModel.ParentViewModel = this;
                    BillFilter billFilterDefault = new BillFilter();
                    billFilterDefault.FYInfo = this.CurrentFirm.CurrentFYInfo;
                    billFilterDefault.FromBillDate = dayWiseIncentiveSelected.Date.NullifyTimeComponant();
                    billFilterDefault.ToBillDate = dayWiseIncentiveSelected.Date.NullifyTimeComponant();
                    // Staff and lot restrictions carry over from this report's filter, so the bill
                    // list shows the same subset of sales.
                    billFilterDefault.StaffIds = _dayWiseIncentiveFilter.StaffIds.ItemWiseCopy();
                    billFilterDefault.Lots = _dayWiseIncentiveFilter.Lots;
                    // Every CanEdit flag is set to false to lock these filter fields in the child
                    // dialog, so the user cannot widen it beyond the chosen day and staff.
                    billFilterDefault.CanEditCategory = false;
                    billFilterDefault.CanEditItem = false;
                    billFilterDefault.CanEditItemCode = false;
                    billFilterDefault.CanEditStaff = false;
                    billFilterDefault.CanEditBillDate = false;
                    billFilterDefault.CanEditBillNumber = false;
                    billListViewModel.SetDefaultFilter(billFilterDefault);
                    // The selections are written after SetDefaultFilter, so they are the last
                    // values set on the child's filter view model before ApplyFilter runs.
                    billListViewModel.BillFilterViewModel.SelectedStaff = this.DayWiseIncentiveFilterViewModel.SelectedStaff;
                    billListViewModel.BillFilterViewModel.SelectedCategory = this.DayWiseIncentiveFilterViewModel.SelectedCategory;
                    billListViewModel.BillFilterViewModel.SelectedItem = this.DayWiseIncentiveFilterViewModel.SelectedItem;

                    billListViewModel.ApplyFilter();
                    // If the user cancelled the child's load, no dialog is shown. The child is
                    // disposed either way once control returns here.
                    if (!billListViewModel.BackgroundWorker.IsCancelled)
                        NavigationActions.ShowBillListDialog(billListViewModel);

                    billListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(Properties.StringResource.Error_DayWiseIncentive_List_MultipleDayWiseIncentiveSelected, Properties.StringResource.Close);
                    return;
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(Properties.StringResource.Error_DayWiseIncentive_List_NoDayWiseIncentiveSelected, Properties.StringResource.Close);
                return;
            }
        }

        private bool CanShowBills()
        {
            return true;
        }


        /// <summary>
        /// Mirrors ShowBills with the same selection checks and one-day date range, but opens the
        /// staff-wise incentive view. Its lock flags cover category, item, staff and both dates.
        /// </summary>
        public void ShowStaffWiseIncentives(System.Collections.IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    DayWiseIncentive dayWiseIncentiveSelected = (DayWiseIncentive)obj[0];

                    StaffWiseIncentiveViewModel staffWiseIncentiveViewModel = new StaffWiseIncentiveViewModel(_repositoryManager);
                    staffWiseIncentiveViewModel.ParentViewModel = this;
                    StaffWiseIncentiveFilter staffWiseIncentiveFilterDefault = new StaffWiseIncentiveFilter();
                    staffWiseIncentiveFilterDefault.FYInfo = this.CurrentFirm.CurrentFYInfo;
                    staffWiseIncentiveFilterDefault.FromStaffWiseIncentiveDate = dayWiseIncentiveSelected.Date.NullifyTimeComponant();
                    staffWiseIncentiveFilterDefault.ToStaffWiseIncentiveDate = dayWiseIncentiveSelected.Date.NullifyTimeComponant();
                    staffWiseIncentiveFilterDefault.StaffIds = _dayWiseIncentiveFilter.StaffIds.ItemWiseCopy();
                    staffWiseIncentiveFilterDefault.Lots = _dayWiseIncentiveFilter.Lots;
                    staffWiseIncentiveFilterDefault.CanEditCategory = false;
                    staffWiseIncentiveFilterDefault.CanEditItem = false;                    
                    staffWiseIncentiveFilterDefault.CanEditStaff = false;
                    staffWiseIncentiveFilterDefault.CanEditFromStaffWiseIncentiveDate = false;
                    staffWiseIncentiveFilterDefault.CanEditToStaffWiseIncentiveDate = false;
                    staffWiseIncentiveViewModel.SetDefaultFilter(staffWiseIncentiveFilterDefault);
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedStaff = this.DayWiseIncentiveFilterViewModel.SelectedStaff;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedCategory = this.DayWiseIncentiveFilterViewModel.SelectedCategory;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedItem = this.DayWiseIncentiveFilterViewModel.SelectedItem;

                    staffWiseIncentiveViewModel.ApplyFilter();
                    if (!staffWiseIncentiveViewModel.BackgroundWorker.IsCancelled)
                        NavigationActions.ShowStaffWiseIncentiveDialog(staffWiseIncentiveViewModel);

                    staffWiseIncentiveViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(Properties.StringResource.Error_DayWiseIncentive_List_MultipleDayWiseIncentiveSelected, Properties.StringResource.Close);
                    return;
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(Properties.StringResource.Error_DayWiseIncentive_List_NoDayWiseIncentiveSelected, Properties.StringResource.Close);
                return;
            }
        }

        private bool CanShowStaffWiseIncentives()
        {
            return true;
        }

        /// <summary>
        /// Each total is the sum over the current list rounded to two decimals. For example, sales
        /// of 100.126 and 50.5 sum to 150.626 and are shown as 150.63. An empty list gives 0 for
        /// every total.
        /// </summary>
        private void UpdateTotals()
        {
            TotalSale = Math.Round(_dayWiseIncentiveList.Sum(b => b.Sale), 2);
            TotalIncentiveApplicableSale = Math.Round(_dayWiseIncentiveList.Sum(b => b.IncentivableSale), 2);
            TotalNormalIncentive = Math.Round(_dayWiseIncentiveList.Sum(b => b.NormalIncentive), 2);
            TotalSpecialIncentive = Math.Round(_dayWiseIncentiveList.Sum(b => b.SpecialIncentive), 2);
            TotalIncentive = Math.Round(_dayWiseIncentiveList.Sum(b => b.TotalIncentive), 2);

            OnPropertyChanged("TotalSale");
            OnPropertyChanged("TotalIncentiveApplicableSale");
            OnPropertyChanged("TotalNormalIncentive");
            OnPropertyChanged("TotalSpecialIncentive");
            OnPropertyChanged("TotalIncentive");
        }
        
        /// <summary>
        /// Builds a new typed dataset on each call and adds one row per loaded item to its
        /// DayWiseIncentives table. The item's formatted DateText goes into the Date column, and
        /// NormalIncentive goes into the column named Incentive.
        /// </summary>
        public void Print()
        {
            StoreAssistant.Core.Report.DataSet.StoreAssistantDataSet ds = new StoreAssistant.Core.Report.DataSet.StoreAssistantDataSet();
            foreach (DayWiseIncentive dayWiseIncentive in DayWiseIncentiveList)
            {
                DataRow row = ds.Tables["DayWiseIncentives"].NewRow();
                row["Date"] = dayWiseIncentive.DateText;
                row["Sale"] = dayWiseIncentive.Sale;
                row["IncentivableSale"] = dayWiseIncentive.IncentivableSale;
                row["Incentive"] = dayWiseIncentive.NormalIncentive;
                row["SpecialIncentive"] = dayWiseIncentive.SpecialIncentive;
                row["TotalIncentive"] = dayWiseIncentive.TotalIncentive;

                ds.Tables["DayWiseIncentives"].Rows.Add(row);
            }
            
            // The filled dataset and this view model are passed to the navigation layer, which
            // shows the report.
            NavigationActions.ShowDayWiseIncentiveListReport(this, ref ds);
        }
        #endregion
    }
}
