/*
 * Loads per-month incentive rows from the bill repository for a filter, keeps rounded totals over
 * them, and opens detail dialogs for one chosen month. ApplyFilter starts a new
 * AdvBackgroundWorker whose DoWork calls UpdateMonthWiseIncentiveList with
 * _monthWiseIncentiveFilter. That same filter object was given by ref to the filter view model in
 * the constructor, and SetDefaultFilter copies values into it rather than replacing it. Each of
 * the three Show methods builds a child view model whose filter is locked to the chosen month and
 * to the current staff and lots. It runs the child's ApplyFilter, shows its dialog only if the
 * child's worker was not cancelled, then disposes it. Print turns the current rows into a report
 * data set.
 */
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Report.DataSet;
using System.ComponentModel;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Derives from WorkspaceViewModel, which supplies the BackgroundWorker field, the progress
    /// model and the progress dialog helpers used by ApplyFilter.
    /// </summary>
    public class MonthWiseIncentiveViewModel : WorkspaceViewModel
    {
        #region Fields

        RelayCommand            _showDayWiseDetailsCommand;
        RelayCommand            _showBillsCommand;
        RelayCommand            _showStaffWiseIncentivesCommand;
        RelayCommand            _printCommand;
 
        /// <summary>
        /// The Show methods check this selection, but the row they act on is read from the command
        /// parameter list instead.
        /// </summary>
        MonthWiseIncentive                                        _selectedItem;

        readonly                RepositoryManager               _repositoryManager;
        MonthWiseIncentiveFilterViewModel                       _monthWiseIncentiveFilterViewModel;
        MonthWiseIncentive      _selectedMonthWiseIncentive;

        /// <summary>
        /// Starts as an empty collection, so the totals and Print work before any load.
        /// UpdateMonthWiseIncentiveList replaces it with a new instance on each load.
        /// </summary>
        AdvObservableCollection<MonthWiseIncentive>             _monthWiseIncentiveList                = new AdvObservableCollection<MonthWiseIncentive>();
        /// <summary>
        /// The constructor passes this instance by ref to the filter view model, so edits made
        /// through that view model are what ApplyFilter queries with. SetDefaultFilter copies into
        /// it in place so that link is kept.
        /// </summary>
        MonthWiseIncentiveFilter     _monthWiseIncentiveFilter   = new MonthWiseIncentiveFilter();
                
        #endregion // Fields

        /// <summary>
        /// Throws ArgumentNullException when no repository manager is given, since every load and
        /// every child view model depends on it.
        /// </summary>
        public MonthWiseIncentiveViewModel(RepositoryManager    repositoryManager)
	    {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;
            _monthWiseIncentiveFilterViewModel  = new MonthWiseIncentiveFilterViewModel(ref _monthWiseIncentiveFilter, _repositoryManager);
            _monthWiseIncentiveFilterViewModel.ParentViewModel = this;
	    }

        public        String                          TitleName
        {
            get
            {
                return StringResource.MonthWiseIncentiveTitle;
            }
        }
        public MonthWiseIncentive SelectedItem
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
        /// These five totals are plain auto-properties. Change notifications for them are raised
        /// only by UpdateTotals.
        /// </summary>
        public double TotalSale { get; set; }
        public double TotalIncentiveApplicableSale { get; set; }
        public double TotalNormalIncentive { get; set; }
        public double TotalSpecialIncentive { get; set; }
        public double TotalIncentive { get; set; }
        public AdvObservableCollection<MonthWiseIncentive> MonthWiseIncentiveList                
        {
            get
            {
                return _monthWiseIncentiveList;
            }

            set
            {
                _monthWiseIncentiveList = value;
                OnPropertyChanged("MonthWiseIncentiveList");
            }
        }

        public MonthWiseIncentive   SelectedMonthWiseIncentive
        {
            get 
            {
                return _selectedMonthWiseIncentive; 
            }
            set               
            { 
                _selectedMonthWiseIncentive = value;
                OnPropertyChanged("SelectedMonthWiseIncentive");
            }
        }
        /// <summary>
        /// Resolves the item through the parent view model, matched by the simple name of its
        /// runtime type. Only LotViewModel and LotListViewModel parents are recognised; any other
        /// parent makes the getter throw ArgumentNullException. A null ParentViewModel fails at
        /// GetType.
        /// </summary>
        public Item CurrentItem
        {
            get
            {                
                switch(ParentViewModel.GetType().Name)
                {
                    case "LotViewModel":
                        return            ((LotViewModel)ParentViewModel).CurrentItem;
                        
                    case "LotListViewModel":
                        return            ((LotListViewModel)ParentViewModel).CurrentItem;
                        
                }

                throw new ArgumentNullException("CurrentItem");                     
            }
        } 
        
        public MonthWiseIncentiveFilterViewModel
                                                        MonthWiseIncentiveFilterViewModel                
        {
            get
            {
                return _monthWiseIncentiveFilterViewModel;
            }

            set
            {
                _monthWiseIncentiveFilterViewModel = value;
                OnPropertyChanged("MonthWiseIncentiveFilterViewModel");
            }
        }
        /// <summary>
        /// Matched by the parent's type name like CurrentItem, with only StaffViewModel and
        /// MainWndViewModel recognised. The Show methods read CurrentFirm.CurrentFYInfo, so they
        /// need one of those parents.
        /// </summary>
        public Firm                               CurrentFirm
        {
            get 
            {
                switch(ParentViewModel.GetType().Name)
                {
                    case "StaffViewModel":
                        return          ((StaffViewModel)ParentViewModel).CurrentFirm;

                    case "MainWndViewModel":
                        return          ((MainWndViewModel)ParentViewModel).CurrentFirm;
                }
                 
                throw                   new ArgumentNullException("CurrentFirm");                     
            }
        }
        /// <summary>
        /// Same lookup as CurrentFirm, accepting only StaffViewModel or MainWndViewModel parents
        /// and throwing for any other.
        /// </summary>
        public User                               CurrentUser
        {
            get 
            { 
                switch(ParentViewModel.GetType().Name)
                {
                    case "StaffViewModel":
                        return          ((StaffViewModel)ParentViewModel).CurrentUser;

                    case "MainWndViewModel":
                        return          ((MainWndViewModel)ParentViewModel).CurrentUser;
                }
                 
                throw                   new ArgumentNullException("CurrentUser");                     
            }
        }
        #region Commands
        /// <summary>
        /// Created on first access and reused afterwards. The parameter is cast to IList, so the
        /// view must pass the selected rows as a list. CanExecute always returns true.
        /// </summary>
        public ICommand ShowDayWiseDetailsCommand
        {
            get 
            {
                if (_showDayWiseDetailsCommand == null)
                    _showDayWiseDetailsCommand = new RelayCommand(param => this.ShowDayWiseDetails((IList)param),
                                                         param => this.CanShowDayWiseDetails());

                return _showDayWiseDetailsCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern as ShowDayWiseDetailsCommand. The parameter must be the IList of
        /// selected rows.
        /// </summary>
        public ICommand ShowBillsCommand
        {
            get 
            {
                if (_showBillsCommand == null)
                    _showBillsCommand = new RelayCommand(param => this.ShowBills((IList)param),
                                                         param => this.CanShowBills());

                return _showBillsCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern. The IList parameter is handed to ShowStaffWiseIncentives.
        /// </summary>
        public ICommand ShowStaffWiseIncentivesCommand
        {
            get 
            {
                if (_showStaffWiseIncentivesCommand == null)
                    _showStaffWiseIncentivesCommand = new RelayCommand(param => this.ShowStaffWiseIncentives((IList)param),
                                                         param => this.CanShowStaffWiseIncentives());

                return _showStaffWiseIncentivesCommand;
            }
        }
        /// <summary>
        /// Has no CanExecute predicate and ignores its parameter; Print reads
        /// MonthWiseIncentiveList directly.
        /// </summary>
        public ICommand                 PrintCommand
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand(param      => this.Print());

                return _printCommand;
            }

        }
        #endregion // Commands

        /// <summary>
        /// Runs as the DoWork body of the worker started by ApplyFilter. It reports progress 1
        /// before the query and 100 after it. The worker is passed by ref so the repository works
        /// with the same instance.
        /// </summary>
        public void UpdateMonthWiseIncentiveList(MonthWiseIncentiveFilter monthWiseIncentiveFilter)
        {
            if (_monthWiseIncentiveList != null)
            {
                _monthWiseIncentiveList.Clear();
            }

            BackgroundWorker.ReportProgress(1);
            // Assigns the backing field directly, so the property setter's notification does not
            // fire; the OnPropertyChanged call below stands in for it.
            _monthWiseIncentiveList      = new AdvObservableCollection<MonthWiseIncentive>(                                                                    
                                                               _repositoryManager.BillRepository.GetMonthWiseIncentiveList(monthWiseIncentiveFilter, ref BackgroundWorker));

            BackgroundWorker.ReportProgress(100);
            OnPropertyChanged("MonthWiseIncentiveList");
            // Must come after the list is replaced, or the totals would be summed over the old
            // rows.
            UpdateTotals();
        }

        /// <summary>
        /// Sets IsCancelled as well as requesting cancellation, because callers such as the Show
        /// methods decide whether to open a dialog by reading IsCancelled.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }
        /// <summary>
        /// Resets the shared progress model, creates a fresh worker on each call so handlers from
        /// earlier runs are not attached, starts it, and then shows the progress dialog.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator  = 0;
            progress.Text       = StringResource.Loading + GlobalUtilities.Space + StringResource.IncentiveList;
            
            BackgroundWorker                            = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled                = false;
            BackgroundWorker.WorkerReportsProgress      = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            // The handler reads _monthWiseIncentiveFilter when the worker runs, not when it is
            // attached, so it uses the filter's state at that moment.
            BackgroundWorker.DoWork += (s, args)          => UpdateMonthWiseIncentiveList(_monthWiseIncentiveFilter);
            BackgroundWorker.RunWorkerCompleted += (s, args) =>
                                              {
                                                  CloseProgress();
                                                  // An exception thrown in DoWork arrives here as
                                                  // args.Error. Marking the worker cancelled makes a
                                                  // failed load look cancelled to callers that check
                                                  // IsCancelled.
                                                  if (args.Error != null)
                                                  {
                                                      BackgroundWorker.IsCancelled = true;
                                                  }
                                              };
            // Copies each reported percentage into the shared progress model and tells the open
            // progress dialog to refresh its bound text.
            BackgroundWorker.ProgressChanged += (s, args) =>
                                              {
                                                  progress.Indicator = args.ProgressPercentage;
                                                  UpdateProgress();
                                              };
            BackgroundWorker.RunWorkerAsync();

            ShowProgress(this);
        }
        /// <summary>
        /// CloneFrom copies the given values into the existing filter instance so the filter view
        /// model's reference stays valid. The filter view model then re-applies its defaults from
        /// it, and a notification refreshes bindings.
        /// </summary>
        public void SetDefaultFilter(MonthWiseIncentiveFilter monthWiseIncentiveFilter)
        {
            _monthWiseIncentiveFilter.CloneFrom(ref monthWiseIncentiveFilter);
            MonthWiseIncentiveFilterViewModel.SetDefaultValues();
            OnPropertyChanged("MonthWiseIncentiveFilterViewModel");
        }
        /// <summary>
        /// Needs a non-null SelectedItem and exactly one row in the parameter list, showing an
        /// error otherwise. The day-wise range runs from the row's StartDate to the value
        /// GetLastDayOfMonth returns for it, with both passed through NullifyTimeComponant.
        /// </summary>
        public void ShowDayWiseDetails(IList            obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseIncentive objMWIncentive = (MonthWiseIncentive)obj[0];
                    DayWiseIncentiveViewModel       dayWiseIncentive            = new DayWiseIncentiveViewModel(_repositoryManager);
                    DayWiseIncentiveFilter          dayWiseIncentiveFilter      = new DayWiseIncentiveFilter();
                    
                    dayWiseIncentive.ParentViewModel    = this;
                    dayWiseIncentiveFilter.FYInfo       = CurrentFirm.CurrentFYInfo;
                    dayWiseIncentiveFilter.FromDayWiseIncentiveDate     = objMWIncentive.StartDate.NullifyTimeComponant();
                    dayWiseIncentiveFilter.ToDayWiseIncentiveDate       = GlobalUtilities.GetLastDayOfMonth (objMWIncentive.StartDate).NullifyTimeComponant();
                    // StaffIds goes through ItemWiseCopy, while Lots is assigned as the same
                    // reference this filter holds.
                    dayWiseIncentiveFilter.StaffIds     = _monthWiseIncentiveFilter.StaffIds.ItemWiseCopy();
                    dayWiseIncentiveFilter.Lots         = _monthWiseIncentiveFilter.Lots;

                    // Locks the dates and staff so the child view stays on the chosen month and
                    // staff set.
                    dayWiseIncentiveFilter.CanEditToDayWiseIncentiveDate    = false;
                    dayWiseIncentiveFilter.CanEditFromDayWiseIncentiveDate  = false;
                    dayWiseIncentiveFilter.CanEditStaff                     = false;

                    dayWiseIncentive.SetDefaultFilter(dayWiseIncentiveFilter);
                    // The child filter view model's staff, category and item selections are set to
                    // match this one's.
                    dayWiseIncentive.DayWiseIncentiveFilterViewModel.SelectedStaff      = this.MonthWiseIncentiveFilterViewModel.SelectedStaff;
                    dayWiseIncentive.DayWiseIncentiveFilterViewModel.SelectedCategory   = this.MonthWiseIncentiveFilterViewModel.SelectedCategory;
                    dayWiseIncentive.DayWiseIncentiveFilterViewModel.SelectedItem       = this.MonthWiseIncentiveFilterViewModel.SelectedItem;
                    dayWiseIncentive.ApplyFilter();
                    // Skips the dialog when the child's load was cancelled. The child is disposed
                    // in either case before returning.
                    if(!dayWiseIncentive.BackgroundWorker.IsCancelled)
                        NavigationActions.ShowDayWiseIncentiveDialog(dayWiseIncentive);
                    dayWiseIncentive.Dispose();

                    return;
                }

                // Reached whenever the list count is not one, including when it is empty.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_MultipleMonthWiseIncentiveSelected, StringResource.Close);
                return;
            }

            // Reached when SelectedItem is null, before the parameter list is examined.
            MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_NoMonthWiseIncentiveSelected, StringResource.Close);
        }
        /// <summary>
        /// Follows the same pattern as ShowDayWiseDetails for the bill list. Date, staff, category,
        /// item, item code and bill number editing are all locked, so the bills shown stay within
        /// the chosen month.
        /// </summary>
        public void ShowBills(IList            obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseIncentive objMWIncentive   = (MonthWiseIncentive)obj[0];
                    BillListViewModel       billList        = new BillListViewModel(_repositoryManager);
                    BillFilter              billFilter      = new BillFilter();
                    
                    billList.ParentViewModel                = this;
                    billFilter.FYInfo                       = CurrentFirm.CurrentFYInfo;
                    billFilter.FromBillDate                 = objMWIncentive.StartDate.NullifyTimeComponant();
                    billFilter.ToBillDate                   = GlobalUtilities.GetLastDayOfMonth(objMWIncentive.StartDate).NullifyTimeComponant();
                    billFilter.StaffIds                     = _monthWiseIncentiveFilter.StaffIds.ItemWiseCopy();

                    billFilter.CanEditCategory              = false;
                    billFilter.CanEditItem                  = false;
                    billFilter.CanEditItemCode              = false;
                    billFilter.CanEditStaff                 = false;
                    billFilter.CanEditBillDate              = false;
                    billFilter.CanEditBillNumber            = false;
                    
                    billFilter.Lots                         = _monthWiseIncentiveFilter.Lots;

                    billList.SetDefaultFilter(billFilter);
                    billList.BillFilterViewModel.SelectedStaff                     = this.MonthWiseIncentiveFilterViewModel.SelectedStaff;
                    billList.BillFilterViewModel.SelectedCategory                  = this.MonthWiseIncentiveFilterViewModel.SelectedCategory;
                    billList.BillFilterViewModel.SelectedItem                      = this.MonthWiseIncentiveFilterViewModel.SelectedItem;
                    billList.ApplyFilter();
                    if (!billList.BackgroundWorker.IsCancelled)
                        NavigationActions.ShowBillListDialog(billList);
                    billList.Dispose();
                    return;
                }

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_MultipleMonthWiseIncentiveSelected, StringResource.Close);

                return;
            }

            MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_NoMonthWiseIncentiveSelected, StringResource.Close);
        }
        /// <summary>
        /// Follows the same pattern, except the end of the range is the row's own EndDate rather
        /// than the last day of its start month.
        /// </summary>
        public void ShowStaffWiseIncentives(IList            obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    MonthWiseIncentive objMWIncentive = (MonthWiseIncentive)obj[0];
                    StaffWiseIncentiveViewModel     staffWiseIncentive              = new StaffWiseIncentiveViewModel(_repositoryManager);
                    StaffWiseIncentiveFilter        staffWiseIncentiveFilter        = new StaffWiseIncentiveFilter();
                    
                    staffWiseIncentive.ParentViewModel                  = this;
                    staffWiseIncentiveFilter.FYInfo                     = CurrentFirm.CurrentFYInfo;
                    staffWiseIncentiveFilter.FromStaffWiseIncentiveDate = objMWIncentive.StartDate.NullifyTimeComponant();
                    staffWiseIncentiveFilter.ToStaffWiseIncentiveDate   = objMWIncentive.EndDate.NullifyTimeComponant();
                    staffWiseIncentiveFilter.StaffIds                   = _monthWiseIncentiveFilter.StaffIds.ItemWiseCopy();
                    staffWiseIncentiveFilter.Lots                       = _monthWiseIncentiveFilter.Lots;

                    staffWiseIncentiveFilter.CanEditCategory            = false;
                    staffWiseIncentiveFilter.CanEditItem                = false;
                    staffWiseIncentiveFilter.CanEditStaff               = false;

                    staffWiseIncentiveFilter.CanEditFromStaffWiseIncentiveDate  = false;
                    staffWiseIncentiveFilter.CanEditToStaffWiseIncentiveDate    = false;
                    
                    
                    staffWiseIncentive.SetDefaultFilter(staffWiseIncentiveFilter);
                    staffWiseIncentive.StaffWiseIncentiveFilterViewModel.SelectedStaff      = this.MonthWiseIncentiveFilterViewModel.SelectedStaff;
                    staffWiseIncentive.StaffWiseIncentiveFilterViewModel.SelectedCategory   = this.MonthWiseIncentiveFilterViewModel.SelectedCategory;
                    staffWiseIncentive.StaffWiseIncentiveFilterViewModel.SelectedItem       = this.MonthWiseIncentiveFilterViewModel.SelectedItem;
                    staffWiseIncentive.ApplyFilter();
                    if (!staffWiseIncentive.BackgroundWorker.IsCancelled)
                        NavigationActions.ShowStaffWiseIncentiveDialog(staffWiseIncentive);
                    staffWiseIncentive.Dispose();
                    return;
                }

                MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_MultipleMonthWiseIncentiveSelected, StringResource.Close);

                return;
            }

            MessageBoxInvoker.Instance.ShowError(StringResource.Error_MonthWiseIncentive_List_NoMonthWiseIncentiveSelected, StringResource.Close);
        }
        
        /// <summary>
        /// Adds one row per list entry, in list order, to the MonthWiseIncentives table.
        /// NormalIncentive goes into the column named Incentive. An empty list still opens the
        /// report, with no rows.
        /// </summary>
        public void                         Print()
        {
            StoreAssistantDataSet                   dataSourceIncentiveList = new StoreAssistantDataSet();
            DataRow                                 newRow;

            foreach(MonthWiseIncentive objBill in MonthWiseIncentiveList)
            {
                newRow                  = dataSourceIncentiveList.Tables["MonthWiseIncentives"].NewRow();
                newRow["Month"]         = objBill.DateText;
                newRow["Sale"]          = objBill.Sale;
                newRow["IncentivableSale"] = objBill.IncentivableSale;
                newRow["Incentive"]     = objBill.NormalIncentive;
                newRow["SpecialIncentive"]     = objBill.SpecialIncentive;
                newRow["TotalIncentive"]     = objBill.TotalIncentive;
                
                dataSourceIncentiveList.Tables["MonthWiseIncentives"].Rows.Add(newRow);
            }

            NavigationActions.ShowMonthWiseIncentiveListReport(this, ref dataSourceIncentiveList);
        }

        #region Command Conditions

        /// <summary>
        /// All three conditions return true, so the buttons stay enabled. Selection is checked
        /// inside the Show methods, which report errors instead.
        /// </summary>
        bool CanShowDayWiseDetails()
        {
            return true;
        }

        bool CanShowBills()
        {
            return true;
        }
        bool CanShowStaffWiseIncentives()
        {
            return true;
        }
        #endregion // Command Conditions
        /// <summary>
        /// Each total is summed first and then rounded to two places; for example 10.004 and 20.003
        /// sum to 30.007, which becomes 30.01. An empty list gives zero for every total. The
        /// notifications are raised only after all five values are set.
        /// </summary>
        void                                UpdateTotals()
        {
            TotalSale = Math.Round(_monthWiseIncentiveList.Sum(b=> b.Sale), 2);
            TotalIncentiveApplicableSale= Math.Round(_monthWiseIncentiveList.Sum(b=> b.IncentivableSale), 2);
            TotalNormalIncentive  = Math.Round(_monthWiseIncentiveList.Sum(b=> b.NormalIncentive), 2);
            TotalSpecialIncentive  = Math.Round(_monthWiseIncentiveList.Sum(b=> b.SpecialIncentive), 2);
            TotalIncentive  = Math.Round(_monthWiseIncentiveList.Sum(b=> b.TotalIncentive), 2);

            OnPropertyChanged("TotalSale");
            OnPropertyChanged("TotalIncentiveApplicableSale");
            OnPropertyChanged("TotalNormalIncentive");
            OnPropertyChanged("TotalSpecialIncentive");
            OnPropertyChanged("TotalIncentive");
        }
    }
}
