/*
 * Loads a per-staff incentive summary on a background worker, keeps rounded column totals, and
 * lets the user open one staff member's bills or print the list as a report. The constructor
 * builds a filter view model around the same StaffWiseIncentiveFilter field and makes this view
 * model its parent. SetDefaultFilter copies values into that field and ApplyFilter later reads it.
 * ApplyFilter starts a worker whose DoWork calls UpdateStaffWiseIncentiveList, which replaces the
 * list and recomputes the totals. ShowBills and the CurrentFirm, CurrentUser and CurrentItem
 * lookups depend on ParentViewModel having been set to one of the view model types they name.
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
    public class StaffWiseIncentiveViewModel : WorkspaceViewModel
    {
        #region Memebers

        RelayCommand _showBillsCommand;
        RelayCommand _printCommand;
        private StaffWiseIncentive _selectedItem;
        private readonly RepositoryManager _repositoryManager;
        private StaffWiseIncentiveFilterViewModel _staffWiseIncentiveFilterViewModel;
        /// <summary>
        /// List bound to the view. UpdateStaffWiseIncentiveList assigns a new instance to this
        /// field instead of refilling it, so bindings only pick up the new list through the
        /// explicit StaffWiseIncentiveList change notification.
        /// </summary>
        private AdvObservableCollection<StaffWiseIncentive> _staffWiseIncentiveList = new AdvObservableCollection<StaffWiseIncentive>();
        /// <summary>
        /// Filter instance shared with the filter view model. SetDefaultFilter copies into this
        /// object in place rather than assigning a new one.
        /// </summary>
        private StaffWiseIncentiveFilter _staffWiseIncentiveFilter = new StaffWiseIncentiveFilter();
        private StaffWiseIncentive _selectedStaffWiseIncentive;

        #endregion

        #region Constructor

        public StaffWiseIncentiveViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            else
            {
                _repositoryManager = repositoryManager;

                // The field is passed by ref, so the filter view model receives the field itself
                // rather than a copy of its reference.
                _staffWiseIncentiveFilterViewModel = new StaffWiseIncentiveFilterViewModel(ref _staffWiseIncentiveFilter, _repositoryManager);

                // Assigned only after the filter view model is constructed, so that constructor
                // cannot see its parent through this assignment.
                _staffWiseIncentiveFilterViewModel.ParentViewModel = this;
            }
        }

        #endregion

        #region Properties

        public string TitleName
        {
            get
            {
                return StringResource.StaffWiseIncentiveListTitle;
            }
        }

        public StaffWiseIncentive SelectedItem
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

        /// <summary>
        /// The totals are plain auto-properties with no notification of their own. UpdateTotals
        /// raises their change events, so assigning them anywhere else would not refresh the view.
        /// </summary>
        public double TotalSale { get; set; }

        public double TotalIncentivableSale { get; set; }

        public double TotalNormalIncentive { get; set; }

        public double TotalSpecialIncentive { get; set; }

        public double TotalIncentive { get; set; }

        public AdvObservableCollection<StaffWiseIncentive> StaffWiseIncentiveList
        {
            get
            {
                return _staffWiseIncentiveList;
            }
            set
            {
                _staffWiseIncentiveList = value;
                base.OnPropertyChanged("StaffWiseIncentiveList");
            }
        }

        public StaffWiseIncentive SelectedStaffWiseIncentive
        {
            get
            {
                return _selectedStaffWiseIncentive;
            }
            set
            {
                _selectedStaffWiseIncentive = value;
                OnPropertyChanged("SelectedStaffWiseIncentive");
            }
        }

        /// <summary>
        /// Chooses a parent by the simple runtime type name of ParentViewModel. Only LotViewModel
        /// and LotListViewModel parents supply an item; any other parent throws
        /// ArgumentNullException. A null ParentViewModel fails earlier, at GetType.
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

        public StaffWiseIncentiveFilterViewModel StaffWiseIncentiveFilterViewModel
        {
            get
            {
                return _staffWiseIncentiveFilterViewModel;
            }
            set
            {
                _staffWiseIncentiveFilterViewModel = value;
                OnPropertyChanged("StaffWiseIncentiveFilterViewModel");
            }
        }

        /// <summary>
        /// Same name-based dispatch over five parent types. For example, a MainWndViewModel parent
        /// yields its CurrentFirm. Any other parent throws, and ShowBills reaches this when it
        /// reads the financial-year info.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)ParentViewModel).CurrentFirm;
                    case "DayWiseIncentiveViewModel":
                        return ((DayWiseIncentiveViewModel)ParentViewModel).CurrentFirm;
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentFirm;
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        /// <summary>
        /// Resolves the user through the same five parent types as CurrentFirm and throws for any
        /// other parent.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                Type parentType = ParentViewModel.GetType();
                switch (parentType.Name)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)ParentViewModel).CurrentUser;
                    case "DayWiseIncentiveViewModel":
                        return ((DayWiseIncentiveViewModel)ParentViewModel).CurrentUser;
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public ICommand ShowBillsCommand
        {
            get
            {
                // The command is created lazily once and reused. Its parameter is cast to IList
                // without a check, so it must be the list of selected rows. CanShowBills always
                // returns true, so the command stays enabled and ShowBills does the selection
                // checks.
                if (_showBillsCommand == null)
                {
                    _showBillsCommand = new RelayCommand(
                        param => ShowBills((IList)param), param => CanShowBills());
                }
                return _showBillsCommand;
            }
        }
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(
                        param => Print());
                }
                return _printCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs inside the worker's DoWork. It reports progress 1 before the repository query and
        /// 100 after it, so the progress bar shows only those two steps from this method. The
        /// worker is passed by ref to the query.
        /// </summary>
        public void UpdateStaffWiseIncentiveList(StaffWiseIncentiveFilter staffWiseIncentiveFilter)
        {
            if (_staffWiseIncentiveList != null)
            {
                // Empties the old collection before the query starts, so the previous rows
                // disappear while the new ones load.
                _staffWiseIncentiveList.Clear();
            }

            BackgroundWorker.ReportProgress(1);

            _staffWiseIncentiveList = new AdvObservableCollection<StaffWiseIncentive>
                (_repositoryManager.BillRepository.GetStaffWiseIncentiveList(staffWiseIncentiveFilter, ref BackgroundWorker));

            BackgroundWorker.ReportProgress(100);

            // The field was assigned directly, so the change must be announced by hand. The totals
            // are computed only after the new list is in place.
            OnPropertyChanged("StaffWiseIncentiveList");

            UpdateTotals();
        }

        /// <summary>
        /// Each call creates a fresh worker, so handlers attached during earlier runs remain on the
        /// old worker and are not raised twice. Progress is reset to 0 before the run.
        /// ProgressChanged copies the percentage to the indicator, and RunWorkerCompleted closes
        /// the progress display.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.IncentiveList;

            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;

            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateStaffWiseIncentiveList(_staffWiseIncentiveFilter);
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

            // The worker is started before the progress display is shown.
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        public void SetDefaultFilter(StaffWiseIncentiveFilter staffWiseIncentiveFilter)
        {
            // Copies into the shared filter first, so SetDefaultValues then runs against the
            // updated values.
            _staffWiseIncentiveFilter.CloneFrom(ref staffWiseIncentiveFilter);
            StaffWiseIncentiveFilterViewModel.SetDefaultValues();
            OnPropertyChanged("StaffWiseIncentiveFilterViewModel");
        }

        /// <summary>
        /// Requires both a non-null SelectedItem and exactly one row in obj, and uses obj[0], not
        /// SelectedItem, as the staff entry. For example, two selected rows give the
        /// multiple-selection error, and a null obj throws at Count. The bill list is limited to
        /// that staff member, the same date range with times stripped, and the same lots.
        /// </summary>
        public void ShowBills(IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    StaffWiseIncentive staffWiseIncentive = (StaffWiseIncentive)obj[0];
                    BillListViewModel billListViewModel = new BillListViewModel(_repositoryManager);
                    billListViewModel.ParentViewModel = this;
                    BillFilter billFilter = new BillFilter();
                    billFilter.FYInfo = CurrentFirm.CurrentFYInfo;
                    billFilter.FromBillDate = _staffWiseIncentiveFilter.FromStaffWiseIncentiveDate.NullifyTimeComponant();
                    billFilter.ToBillDate = _staffWiseIncentiveFilter.ToStaffWiseIncentiveDate.NullifyTimeComponant();
                    billFilter.StaffIds = new List<long>() { staffWiseIncentive.Staff.StaffId };
                    billFilter.Lots = _staffWiseIncentiveFilter.Lots;
                    // Locks the filter fields that define this drill-down, so the bill list cannot
                    // be widened to other staff, dates or items.
                    billFilter.CanEditCategory = false;
                    billFilter.CanEditItem = false;
                    billFilter.CanEditItemCode = false;
                    billFilter.CanEditStaff = false;
                    billFilter.CanEditBillDate = false;
                    billFilter.CanEditBillNumber = false;
                    billListViewModel.SetDefaultFilter(billFilter);
                    // The staff, category and item selections are copied into the bill filter view
                    // model after SetDefaultFilter has run.
                    billListViewModel.BillFilterViewModel.SelectedStaff = staffWiseIncentive.Staff;
                    billListViewModel.BillFilterViewModel.SelectedCategory = StaffWiseIncentiveFilterViewModel.SelectedCategory;
                    billListViewModel.BillFilterViewModel.SelectedItem = StaffWiseIncentiveFilterViewModel.SelectedItem;

                    billListViewModel.ApplyFilter();
                    // The dialog opens only if loading was not cancelled. The bill list view model
                    // is disposed in either case.
                    if (!billListViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowBillListDialog(billListViewModel);
                    }
                    billListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_StaffWiseIncentiveList_MultipleStaffWiseIncentiveListSelected,
                        StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_StaffWiseIncentiveList_NoStaffWiseIncentiveListSelected,
                    StringResource.Close);
            }
        }

        /// <summary>
        /// Writes one row per list entry into the StaffWiseIncentives table. The rate comes from
        /// the staff's IncentiveRate, and Incentive takes NormalIncentive. The Total properties are
        /// not written, and the data set is passed by ref to the report.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet storeAssistantDataSet = new StoreAssistantDataSet();
            foreach (var stafWiseIncentive in StaffWiseIncentiveList)
            {
                var row = storeAssistantDataSet.Tables["StaffWiseIncentives"].NewRow();
                row["Name"] = stafWiseIncentive.Staff.StaffName;
                row["Code"] = stafWiseIncentive.Staff.StaffCode;
                row["Sale"] = stafWiseIncentive.Sale;
                row["IncentivableSale"] = stafWiseIncentive.IncentivableSale;
                row["IncentiveRate"] = stafWiseIncentive.Staff.IncentiveRate.Rate;
                row["Incentive"] = stafWiseIncentive.NormalIncentive;
                row["SpecialIncentive"] = stafWiseIncentive.SpecialIncentive;
                row["TotalIncentive"] = stafWiseIncentive.TotalIncentive;
                storeAssistantDataSet.Tables["StaffWiseIncentives"].Rows.Add(row);
            }
            NavigationActions.ShowStaffWiseIncentiveListReport(this, ref storeAssistantDataSet);
        }

        bool CanShowBills()
        {
            return true;
        }

        /// <summary>
        /// Each column is summed first and the total rounded to two decimals. For example, 10.004 +
        /// 20.004 = 30.008 rounds to 30.01, whereas rounding each value first would give 30.00. An
        /// empty list gives totals of 0.
        /// </summary>
        private void UpdateTotals()
        {
            TotalSale = Math.Round(_staffWiseIncentiveList.Sum(b => b.Sale), 2);
            TotalIncentivableSale = Math.Round(_staffWiseIncentiveList.Sum(b => b.IncentivableSale), 2);
            TotalNormalIncentive = Math.Round(_staffWiseIncentiveList.Sum(b => b.NormalIncentive), 2);
            TotalSpecialIncentive = Math.Round(_staffWiseIncentiveList.Sum(b => b.SpecialIncentive), 2);
            TotalIncentive = Math.Round(_staffWiseIncentiveList.Sum(b => b.TotalIncentive), 2);
            OnPropertyChanged("TotalSale");
            OnPropertyChanged("TotalIncentivableSale");
            OnPropertyChanged("TotalNormalIncentive");
            OnPropertyChanged("TotalSpecialIncentive");
            OnPropertyChanged("TotalIncentive");
        }

        #endregion

    }
}
