/*
 * Shows daily sales figures for the chosen filter, with column totals, and lets the user drill
 * into the bills or staff incentives of one selected day or print the list as a report.
 * ApplyFilter starts a background worker whose work step calls UpdateDayWiseSalesList, which loads
 * rows from the bill repository and then recomputes the totals. The filter object is created here
 * and handed by reference to the filter view model, and SetDefaultFilter copies into that same
 * object. The drill-down commands build a one-day filter for a child view model, run its
 * ApplyFilter, open its dialog only if that load was not cancelled, and then dispose of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Command = BelraRix.StoreAssistant.Core.Command;
using BLL = BelraRix.StoreAssistant.Core.BLL;
using Model = BelraRix.StoreAssistant.Core.Model;
using ViewModel = BelraRix.StoreAssistant.Core.ViewModel;
using Collections = System.Collections;
using Filter = BelraRix.StoreAssistant.Core.Filter;
using System.ComponentModel;
using CollectionHelper = BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.BLL;
using Data = System.Data;
using BelraRix.StoreAssistant.Core.Report.DataSet;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class DayWiseSalesViewModel : WorkspaceViewModel
    {
        #region Constructor

        /// <summary>
        /// The filter field is already initialized when this runs, so the filter view model
        /// receives the same filter instance this class later passes to the repository.
        /// </summary>
        public DayWiseSalesViewModel(BLL.RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new System.ArgumentNullException("repositoryManager");

            _repositoryManager = repositoryManager;

            _dayWiseSalesFilterViewModel = new DayWiseSalesFilterViewModel(ref _dayWiseSalesFilter, _repositoryManager);
            // The filter view model gets this object as its parent.
            _dayWiseSalesFilterViewModel.ParentViewModel = this;
        }

        #endregion

        #region Public Properties

        public String TitleName
        {
            get
            {
                return Properties.StringResource.DayWiseSalesTitle;
            }
        }

        /// <summary>
        /// ShowBills and ShowStaffWiseIncentives check this property to decide whether anything is
        /// selected, but they take the row itself from the command parameter.
        /// </summary>
        public Model.DayWiseSales SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                this._selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// These totals are plain auto-properties, so UpdateTotals raises their change
        /// notifications itself after setting them.
        /// </summary>
        public Double TotalNormalIncentive { get; set; }
        public Double TotalSpecialIncentive { get; set; }
        public Double TotalSale { get; set; }
        public Double TotalTax { get; set; }
        public Double TotalDiscount { get; set; }
        public Double TotalExtraCharge { get; set; }
        public Double TotalNetSale { get; set; }

        public AdvObservableCollection<Model.DayWiseSales> DayWiseSalesList
        {
            get { return this._dayWiseSalesList; }
            set
            {
                this._dayWiseSalesList = value;
                base.OnPropertyChanged("DayWiseSalesList");
            }
        }

        public Model.DayWiseSales SelectedDayWiseSales
        {
            get { return this._selectedDayWiseSales; }
            set
            {
                this._selectedDayWiseSales = value;
                OnPropertyChanged("SelectedDayWiseSales");
            }
        }

        /// <summary>
        /// Resolves the item through the parent's runtime type name, which must match exactly, so a
        /// subclass of a listed type falls through to the exception.
        /// </summary>
        public Model.Item CurrentItem
        {
            get
            {
                switch (this.ParentViewModel.GetType().Name)
                {
                    case "LotViewModel":
                        return (this.ParentViewModel as LotViewModel).CurrentItem;
                    case "LotListViewModel":
                        return (this.ParentViewModel as LotListViewModel).CurrentItem;
                }

                throw new ArgumentNullException("CurrentItem");
            }
        }

        public DayWiseSalesFilterViewModel DayWiseSalesFilterViewModel
        {
            get
            {
                return this._dayWiseSalesFilterViewModel;
            }
            set
            {
                this._dayWiseSalesFilterViewModel = value;
                OnPropertyChanged("DayWiseSalesFilterViewModel");
            }
        }

        /// <summary>
        /// Only a MonthWiseSalesViewModel or MainWndViewModel parent can supply the firm; any other
        /// parent type makes this getter throw.
        /// </summary>
        public Model.Firm CurrentFirm
        {
            get
            {
                switch (this.ParentViewModel.GetType().Name)
                {
                    case "MonthWiseSalesViewModel":
                        return (this.ParentViewModel as MonthWiseSalesViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return (this.ParentViewModel as MainWndViewModel).CurrentFirm;
                }

                throw new ArgumentNullException("CurrentFirm");
            }
        }

        /// <summary>
        /// Uses the same parent-type dispatch as CurrentFirm, with the same two accepted parent
        /// types.
        /// </summary>
        public Model.User CurrentUser
        {
            get
            {
                switch (this.ParentViewModel.GetType().Name)
                {
                    case "MonthWiseSalesViewModel":
                        return (this.ParentViewModel as MonthWiseSalesViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return (this.ParentViewModel as MainWndViewModel).CurrentUser;
                }

                throw new ArgumentNullException("CurrentUser");
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command is created on first access and cached, and its parameter is cast to IList,
        /// so the view must bind it to a list such as the grid's selected items.
        /// </summary>
        public ICommand ShowBillsCommand
        {
            get
            {
                if (this._showBillsCommand == null)
                {
                    this._showBillsCommand = new Command.RelayCommand(param => this.ShowBills((Collections.IList)param), param => this.CanShowBills());
                }
                return this._showBillsCommand;
            }
        }

        public ICommand ShowStaffWiseIncentivesCommand
        {
            get
            {
                if (this._showStaffWiseIncentivesCommand == null)
                {
                    // Built the same way as ShowBillsCommand; its can-execute check also always
                    // returns true.
                    this._showStaffWiseIncentivesCommand = new Command.RelayCommand(param => this.ShowStaffWiseIncentives((Collections.IList)param), param => this.CanShowStaffWiseIncentives());
                }
                return this._showStaffWiseIncentivesCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                if (this._printCommand == null)
                {
                    // Has no can-execute predicate, so printing is always available, even when the
                    // list is empty.
                    this._printCommand = new Command.RelayCommand(param => this.Print());
                }
                return this._printCommand;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Setting IsCancelled as well as requesting cancellation gives callers a flag to read
        /// after the load; the drill-down methods here read that flag on the child view model.
        /// </summary>
        public override void CancelProgress()
        {
            this.BackgroundWorker.CancelAsync();
            this.BackgroundWorker.IsCancelled = true;
        }

        /// <summary>
        /// Runs inside the worker's DoWork handler, so progress goes through ReportProgress: 1
        /// before the query and 100 after it.
        /// </summary>
        public void UpdateDayWiseSalesList(Filter.DayWiseSalesFilter dayWiseSalesFilter)
        {
            if (this._dayWiseSalesList != null)
            {
                this._dayWiseSalesList.Clear();
            }
            this.BackgroundWorker.ReportProgress(1);
            // The worker field is passed by ref, so the repository receives the current worker and
            // can report progress or see cancellation while it builds the rows.
            this._dayWiseSalesList = new AdvObservableCollection<Model.DayWiseSales>
                        (this._repositoryManager.BillRepository.GetDayWiseSalesList(dayWiseSalesFilter, ref this.BackgroundWorker));
            this.BackgroundWorker.ReportProgress(100);
            // The field is assigned directly rather than through the property setter, so the
            // change notification has to be raised here.
            OnPropertyChanged("DayWiseSalesList");
            // Totals are recalculated only after the new list is in place.
            this.UpdateTotals();
        }

        /// <summary>
        /// A new worker is created on every call, so handlers from a previous run are not attached
        /// again to the new worker.
        /// </summary>
        public void ApplyFilter()
        {
            this.progress.Indicator = 0;
            this.progress.Text = Properties.StringResource.Loading + GlobalUtilities.Space + Properties.StringResource.SalesList;
            this.BackgroundWorker = new AdvBackgroundWorker();
            this.BackgroundWorker.IsCancelled = false;
            this.BackgroundWorker.WorkerReportsProgress = true;
            this.BackgroundWorker.WorkerSupportsCancellation = true;

            this.BackgroundWorker.DoWork += (s, args) =>
            {
                // Reads the filter field when the work runs, so it uses whatever values the filter
                // view model or SetDefaultFilter last put there.
                this.UpdateDayWiseSalesList(_dayWiseSalesFilter);
            };

            this.BackgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                this.CloseProgress();
            };

            this.BackgroundWorker.ProgressChanged += (s, args) =>
            {
                // Each reported percentage, 1 and then 100 from UpdateDayWiseSalesList, is copied
                // to the progress indicator before the display is refreshed.
                this.progress.Indicator = args.ProgressPercentage;
                this.UpdateProgress();
            };

            this.BackgroundWorker.RunWorkerAsync();
            this.ShowProgress(this);
        }

        /// <summary>
        /// Copies the given values into the existing filter object rather than replacing the field,
        /// so the instance shared with the filter view model stays the same.
        /// </summary>
        public void SetDefaultFilter(Filter.DayWiseSalesFilter dayWiseSalesFilter)
        {
            _dayWiseSalesFilter.CloneFrom(ref dayWiseSalesFilter);
            this.DayWiseSalesFilterViewModel.SetDefaultValues();
            OnPropertyChanged("DayWiseSalesFilterViewModel");
        }

        /// <summary>
        /// Needs a selected row and exactly one entry in the passed list; otherwise it shows the
        /// no-selection or multiple-selection error instead.
        /// </summary>
        public void ShowBills(Collections.IList obj)
        {
            if (this.SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    Model.DayWiseSales selectedDayWiseSales = (Model.DayWiseSales)obj[0];

                    BillListViewModel billListViewModel = new BillListViewModel(this._repositoryManager);
                    billListViewModel.ParentViewModel = this;

                    Filter.BillFilter newBillFilter = new Filter.BillFilter();
                    newBillFilter.FYInfo = this.CurrentFirm.CurrentFYInfo;
                    // From and to dates are both the selected day with its time cleared, so a row
                    // dated 5 March 14:30 gives a bill range of 5 March to 5 March.
                    newBillFilter.FromBillDate = selectedDayWiseSales.Date.NullifyTimeComponant();
                    newBillFilter.ToBillDate = selectedDayWiseSales.Date.NullifyTimeComponant();
                    // Staff IDs are copied item by item, while Lots is assigned by reference, so
                    // the bill filter shares the same Lots object as this filter.
                    newBillFilter.StaffIds = this._dayWiseSalesFilter.StaffIds.ItemWiseCopy();
                    newBillFilter.Lots = this._dayWiseSalesFilter.Lots;
                    
                    // Locks the fields that define this day's drill-down so the bill list dialog
                    // cannot widen or change them.
                    newBillFilter.CanEditCategory = false;
                    newBillFilter.CanEditItem = false;
                    newBillFilter.CanEditItemCode = false;
                    newBillFilter.CanEditStaff = false;
                    newBillFilter.CanEditBillDate = false;
                    newBillFilter.CanEditBillNumber = false;

                    billListViewModel.SetDefaultFilter(newBillFilter);
                    // Carries the current staff, category and item selections over to the bill
                    // filter view model.
                    billListViewModel.BillFilterViewModel.SelectedStaff = this.DayWiseSalesFilterViewModel.SelectedStaff;
                    billListViewModel.BillFilterViewModel.SelectedCategory = this.DayWiseSalesFilterViewModel.SelectedCategory;
                    billListViewModel.BillFilterViewModel.SelectedItem = this.DayWiseSalesFilterViewModel.SelectedItem;
                    billListViewModel.ApplyFilter();
                    // The dialog opens only if the child's load was not cancelled, and the child
                    // is disposed either way.
                    if (!billListViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowBillListDialog(billListViewModel);
                    }
                    billListViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(
                        Properties.StringResource.Error_DayWiseSales_List_MultipleDayWiseSalesSelected, Properties.StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(
                    Properties.StringResource.Error_DayWiseSales_List_NoDayWiseSalesSelected, Properties.StringResource.Close);
            }

        }

        private bool CanShowBills()
        {
            return true;
        }

        /// <summary>
        /// Follows the same steps as ShowBills, but builds a staff-wise incentive filter for the
        /// selected day and opens the incentive dialog.
        /// </summary>
        public void ShowStaffWiseIncentives(Collections.IList obj)
        {
            if (this.SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    Model.DayWiseSales selectedDayWiseSales = (Model.DayWiseSales)obj[0];

                    StaffWiseIncentiveViewModel staffWiseIncentiveViewModel = new StaffWiseIncentiveViewModel(this._repositoryManager);
                    staffWiseIncentiveViewModel.ParentViewModel = this;

                    Filter.StaffWiseIncentiveFilter newStaffWiseIncentiveFilter = new Filter.StaffWiseIncentiveFilter();
                    newStaffWiseIncentiveFilter.FYInfo = this.CurrentFirm.CurrentFYInfo;
                    // As in ShowBills, both dates are the selected day with its time cleared,
                    // which limits the incentive query to that single day.
                    newStaffWiseIncentiveFilter.FromStaffWiseIncentiveDate = selectedDayWiseSales.Date.NullifyTimeComponant();
                    newStaffWiseIncentiveFilter.ToStaffWiseIncentiveDate = selectedDayWiseSales.Date.NullifyTimeComponant();
                    newStaffWiseIncentiveFilter.StaffIds = this._dayWiseSalesFilter.StaffIds.ItemWiseCopy();
                    newStaffWiseIncentiveFilter.Lots = this._dayWiseSalesFilter.Lots;

                    // Locks category, item, staff and both dates, which differs from ShowBills,
                    // where the item code and bill number are locked instead.
                    newStaffWiseIncentiveFilter.CanEditCategory = false;
                    newStaffWiseIncentiveFilter.CanEditItem = false;
                    newStaffWiseIncentiveFilter.CanEditStaff = false;
                    newStaffWiseIncentiveFilter.CanEditFromStaffWiseIncentiveDate = false;
                    newStaffWiseIncentiveFilter.CanEditToStaffWiseIncentiveDate = false;

                    staffWiseIncentiveViewModel.SetDefaultFilter(newStaffWiseIncentiveFilter);
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedStaff = this.DayWiseSalesFilterViewModel.SelectedStaff;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedCategory = this.DayWiseSalesFilterViewModel.SelectedCategory;
                    staffWiseIncentiveViewModel.StaffWiseIncentiveFilterViewModel.SelectedItem = this.DayWiseSalesFilterViewModel.SelectedItem;
                    staffWiseIncentiveViewModel.ApplyFilter();
                    if (!staffWiseIncentiveViewModel.BackgroundWorker.IsCancelled)
                    {
                        NavigationActions.ShowStaffWiseIncentiveDialog(staffWiseIncentiveViewModel);
                    }
                    staffWiseIncentiveViewModel.Dispose();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(
                        Properties.StringResource.Error_DayWiseSales_List_MultipleDayWiseSalesSelected, Properties.StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(
                    Properties.StringResource.Error_DayWiseSales_List_NoDayWiseSalesSelected, Properties.StringResource.Close);
            }

        }

        private bool CanShowStaffWiseIncentives()
        {
            return true;
        }

        /// <summary>
        /// Each total is the sum over all loaded rows rounded to two decimals, so sales of 100.456
        /// and 50.333 give a TotalSale of 150.79; an empty list gives 0 for every total.
        /// </summary>
        private void UpdateTotals()
        {
            this.TotalSale = Math.Round(_dayWiseSalesList.Sum(b => b.Sale), 2);
            this.TotalTax = Math.Round(_dayWiseSalesList.Sum(b => b.Tax), 2);
            this.TotalDiscount = Math.Round(_dayWiseSalesList.Sum(b => b.Discount), 2);
            this.TotalExtraCharge = Math.Round(_dayWiseSalesList.Sum(b => b.ExtraCharge), 2);
            this.TotalNormalIncentive = Math.Round(_dayWiseSalesList.Sum(b => b.NormalIncentive), 2);
            this.TotalSpecialIncentive = Math.Round(_dayWiseSalesList.Sum(b => b.SpecialIncentive), 2);
            this.TotalNetSale = Math.Round(_dayWiseSalesList.Sum(b => b.NetSale), 2);

            OnPropertyChanged("TotalSale");
            OnPropertyChanged("TotalTax");
            OnPropertyChanged("TotalDiscount");
            OnPropertyChanged("TotalExtraCharge");
            OnPropertyChanged("TotalNormalIncentive");
            OnPropertyChanged("TotalSpecialIncentive");
            OnPropertyChanged("TotalNetSale");
        }

        /// <summary>
        /// Adds one row per loaded entry to the report data set's DayWiseSales table, writing the
        /// date as display text, and then hands the filled data set to the report view.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet daywiseSalesReportDataSet = new StoreAssistantDataSet();
            foreach (Model.DayWiseSales data in this.DayWiseSalesList)
            {
                Data.DataRow newData = daywiseSalesReportDataSet.Tables["DayWiseSales"].NewRow();
                newData["Date"] = data.DateText;
                newData["Sale"] = data.Sale;
                newData["Tax"] = data.Tax;
                newData["Discount"] = data.Discount;
                newData["ExtraCharge"] = data.ExtraCharge;
                // NormalIncentive is stored in the report column named Incentive.
                newData["Incentive"] = data.NormalIncentive;
                newData["SpecialIncentive"] = data.SpecialIncentive;
                newData["NetSale"] = data.NetSale;
                daywiseSalesReportDataSet.Tables["DayWiseSales"].Rows.Add(newData);
            }
            NavigationActions.ShowDayWiseSalesListReport(this, ref daywiseSalesReportDataSet);
        }

        #endregion

        #region Member Variables

        Command.RelayCommand _showBillsCommand;
        Command.RelayCommand _showStaffWiseIncentivesCommand;
        Command.RelayCommand _printCommand;
        Model.DayWiseSales _selectedItem;
        readonly BLL.RepositoryManager _repositoryManager;
        DayWiseSalesFilterViewModel _dayWiseSalesFilterViewModel;
        Model.DayWiseSales _selectedDayWiseSales;
        /// <summary>
        /// Starts out as an empty collection, so Print gives an empty report rather than failing
        /// before the first load.
        /// </summary>
        AdvObservableCollection<Model.DayWiseSales> _dayWiseSalesList = new AdvObservableCollection<Model.DayWiseSales>();
        /// <summary>
        /// The single filter instance that is shared with the filter view model, copied into by
        /// SetDefaultFilter and read by the worker and both drill-down methods.
        /// </summary>
        Filter.DayWiseSalesFilter _dayWiseSalesFilter = new Filter.DayWiseSalesFilter();
        #endregion
    }

}
