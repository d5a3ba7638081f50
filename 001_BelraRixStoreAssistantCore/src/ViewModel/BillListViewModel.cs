/*
 * Shows a list of bills for a parent workspace and lets the user edit, delete, print and report on
 * them. ApplyFilter starts a background worker whose DoWork calls UpdateBillList, which loads
 * bills from the bill repository through the shared _billFilter, sorts them and recomputes the
 * totals. The Edit, Print and Delete commands act on the list of rows selected in the view, and
 * each one also requires SelectedItem to be set. BillUpdated and BillDeleted events from the
 * repository keep _bills and the totals current. CurrentFirm and CurrentUser come from
 * ParentViewModel, so the parent must be set before filtering or deleting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.Report.DataSet;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Under DataContract serialization only _bills is marked DataMember, so the repository,
    /// filter, selection and commands are not serialized.
    /// </summary>
    [DataContract]
    public class BillListViewModel : WorkspaceViewModel
    {
        #region Fields
        /// <summary>
        /// Set once in the constructor and never null afterwards; every load, reload and delete
        /// goes through it.
        /// </summary>
        private readonly BLL.RepositoryManager _repositoryManager = null;

        [DataMember]
        private AdvObservableCollection<Bill> _bills = new AdvObservableCollection<Bill>();

        private Bill _selectedItem = null;

        /// <summary>
        /// Created once and never replaced: the filter view model is given this field, and
        /// SetDefaultFilter copies into it instead of assigning a new instance.
        /// </summary>
        private BillFilter _billFilter = new BillFilter();

        private BillFilterViewModel _billFilterViewModel = null;

        RelayCommand _editBillCommand = null;

        RelayCommand _deleteBillCommand = null;

        RelayCommand _printCommand = null;

        RelayCommand _printBillCommand = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Throws ArgumentNullException when the repository manager is null, so every later call
        /// can use _repositoryManager without a check.
        /// </summary>
        public BillListViewModel(BLL.RepositoryManager repositoryManager) : base()
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // These handlers keep _bills in step with changes made through the repository,
            // including changes made by other views.
            _repositoryManager.BillRepository.BillUpdated += (sender, e) => OnBillUpdated(sender, e);
            _repositoryManager.BillRepository.BillDeleted += (sender, e) => OnBillDeleted(sender, e);

            // The filter view model is handed this view model's own _billFilter, so ApplyFilter
            // reads the criteria the user edits there.
            _billFilterViewModel = new BillFilterViewModel(ref _billFilter, _repositoryManager);
            _billFilterViewModel.ParentViewModel = this;

            OnPropertyChanged("BillFilterViewModel");
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is built on first access and cached, so bindings always get the same
        /// instance. The parameter is the view's selected items, cast to IList.
        /// </summary>
        public ICommand EditBillCommand
        {
            get
            {
                if (_editBillCommand == null)
                    _editBillCommand = new RelayCommand(param => this.EditBill((IList)param), param => this.CanEdit());
                return _editBillCommand;
            }
        }

        public ICommand DeleteBillCommand
        {
            get
            {
                if (_deleteBillCommand == null)
                    _deleteBillCommand = new RelayCommand(param => this.DeleteBill((IList)param), param => this.CanDelete());
                return _deleteBillCommand;
            }
        }

        /// <summary>
        /// Takes no parameter and has no CanExecute check; it reports on the whole BillList, not on
        /// the selection.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand(param => this.Print());
                return _printCommand;
            }
        }

        public ICommand PrintBillCommand
        {
            get
            {
                if (_printBillCommand == null)
                    _printBillCommand = new RelayCommand(param => this.PrintBill((IList)param), param => this.CanPrintBill());
                return _printBillCommand;
            }
        }
        #endregion

        #region Public Properties
        public AdvObservableCollection<Bill> BillList
        {
            get
            {
                return this._bills;
            }
            set
            {
                this._bills = value;
                OnPropertyChanged("BillList");
            }
        }

        /// <summary>
        /// Picks the parent by the exact runtime type name, so a parent type not named here,
        /// including a subclass, reaches the default branch and throws. A null ParentViewModel
        /// fails at GetType with a NullReferenceException.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                Type type = this.ParentViewModel.GetType();
                switch (type.Name)
                {
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)this.ParentViewModel).CurrentFirm;
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)this.ParentViewModel).CurrentFirm;
                    case "StaffViewModel":
                        return ((StaffViewModel)this.ParentViewModel).CurrentFirm;
                    case "StaffWiseIncentiveViewModel":
                        return ((StaffWiseIncentiveViewModel)this.ParentViewModel).CurrentFirm;
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)this.ParentViewModel).CurrentFirm;
                    case "DayWiseIncentiveViewModel":
                        return ((DayWiseIncentiveViewModel)this.ParentViewModel).CurrentFirm;
                    case "PurchaseViewModel":
                        return ((PurchaseViewModel)this.ParentViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)this.ParentViewModel).CurrentFirm;
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        /// <summary>
        /// Uses the same name-based dispatch as CurrentFirm. CanDelete and DeleteBill depend on it,
        /// so a parent of an unlisted type makes both throw.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                Type type = this.ParentViewModel.GetType();
                switch (type.Name)
                {
                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)this.ParentViewModel).CurrentUser;
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)this.ParentViewModel).CurrentUser;
                    case "StaffViewModel":
                        return ((StaffViewModel)this.ParentViewModel).CurrentUser;
                    case "StaffWiseIncentiveViewModel":
                        return ((StaffWiseIncentiveViewModel)this.ParentViewModel).CurrentUser;
                    case "MonthWiseIncentiveViewModel":
                        return ((MonthWiseIncentiveViewModel)this.ParentViewModel).CurrentUser;
                    case "DayWiseIncentiveViewModel":
                        return ((DayWiseIncentiveViewModel)this.ParentViewModel).CurrentUser;
                    case "PurchaseViewModel":
                        return ((PurchaseViewModel)this.ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)this.ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }
        #endregion

        #region Data Binding Properties
        public BillFilterViewModel BillFilterViewModel
        {
            get
            {
                return this._billFilterViewModel;
            }
            set
            {
                this._billFilterViewModel = value;
                OnPropertyChanged("BillFilterViewModel");
            }
        }
        #endregion

        #region Abstract Class Implementation
        public override string TitleName
        {
            get
            {
                return StringResource.BillList;
            }
        }
        #endregion

        #region Public Methods
        public Bill SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                this._selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        #endregion

        #region Command Actions
        /// <summary>
        /// These are plain auto-properties that raise no change notification themselves.
        /// UpdateTotals sets them and then raises PropertyChanged for each one.
        /// </summary>
        public double TotalDiscount { get; set; }
        public double TotalExtraCharge { get; set; }
        public double TotalNetTotal { get; set; }
        public double TotalTax { get; set; }


        private bool CanEdit()
        {
            return true;
        }

        /// <summary>
        /// Called as the delete command's CanExecute, so the delete action is only enabled for
        /// users with administrative rights.
        /// </summary>
        private bool CanDelete()
        {
            if (CurrentUser.HasAdministrativeRights() == true)
                return true;

            return false;
        }

        private bool CanPrintBill()
        {
            return true;
        }

        /// <summary>
        /// Needs a current SelectedItem and exactly one selected row; zero or several rows show an
        /// error. The bill is reloaded by BillId so the dialog edits fresh repository data, not the
        /// list row.
        /// </summary>
        public void EditBill(IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    Bill bill = _repositoryManager.BillRepository.GetBill(((Bill)obj[0]).BillId);
                    BillViewModel billViewModel = new BillViewModel(ref bill, _repositoryManager);
                    billViewModel.ParentViewModel = this;
                    billViewModel.SetDefaultValues();
                    NavigationActions.ShowBillDetailsDialog(billViewModel);

                    // StateChanged is read after the dialog closes. The parameterless
                    // OnBillUpdated refreshes the row of SelectedItem, which is expected to be the
                    // row that was just edited.
                    if (billViewModel.StateChanged == true)
                        OnBillUpdated();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_List_MultipleBillSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_List_NoBillSelected, StringResource.Close);
            }
        }

        /// <summary>
        /// Up to MaxBillsToPrintInOneCommand bills are printed in one pass. If the limit is N,
        /// selecting N bills prints them all, and N+1 prints none and shows an error that includes
        /// N.
        /// </summary>
        public void PrintBill(IList obj)
        {
            if (SelectedItem != null)
            {
                if (obj.Count <= GlobalUtilities.MaxBillsToPrintInOneCommand)
                {
                    // Each bill is reloaded by BillId and printed through its own BillViewModel,
                    // one after another.
                    foreach (Bill selectedBill in obj)
                    {
                        Bill bill = _repositoryManager.BillRepository.GetBill(selectedBill.BillId);
                        BillViewModel billViewModel = new BillViewModel(ref bill, _repositoryManager);
                        billViewModel.ParentViewModel = this;
                        billViewModel.SetDefaultValues();
                        billViewModel.Print();
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_List_ExcessBillSelectedToPrintPart1 + GlobalUtilities.Space + GlobalUtilities.MaxBillsToPrintInOneCommand.ToString() + GlobalUtilities.Space + StringResource.Error_Bill_List_ExcessBillSelectedToPrintPart2, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_List_NoBillSelected, StringResource.Close);
            }
        }

        /// <summary>
        /// The rights check runs before anything else, so non-admin users see only the privileges
        /// error. The selection is copied into billsToDelete first so the later loop works on a
        /// fixed list.
        /// </summary>
        public void DeleteBill(IList obj)
        {
            if (CurrentUser.HasAdministrativeRights() == true)
            {
                List<Bill> billsToDelete = new List<Bill>();
                foreach (Bill record in obj)
                {
                    billsToDelete.Add(record);
                }

                if (SelectedItem != null)
                {
                    // Builds the confirmation text by joining the bills' ToString values with the
                    // Comma and NewLine separators, with none after the last bill. For bills A, B
                    // and C the text is A, comma, newline, B, comma, newline, C.
                    String billsRow = "";
                    for (Int32 i = 0; i < obj.Count; i++)
                    {
                        billsRow += billsToDelete[i].ToString();
                        if (i < obj.Count - 1)
                        {
                            billsRow += GlobalUtilities.Comma;
                            billsRow += GlobalUtilities.NewLine;
                        }
                    }

                    CustomMessageBoxHelper.MessageBoxResult result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Bill_Delete, StringResource.Selected_Bills, billsRow);
                    
                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        // This loop does not edit _bills. OnBillDeleted, subscribed in the
                        // constructor, removes rows when the repository raises BillDeleted.
                        for (Int32 i = 0; i < billsToDelete.Count; i++)
                        {
                            // The bill's discount and extra charge are deleted only when the bill
                            // delete returns true, so a failed bill delete leaves them in place.
                            if (_repositoryManager.BillRepository.DeleteBill(billsToDelete[i]) == true)
                            {
                                Discount discount = billsToDelete[i].Discount;
                                if (discount != null)
                                {
                                    _repositoryManager.DiscountRepository.DeleteDiscount(discount);
                                }
                                ExtraCharge extraCharge = billsToDelete[i].ExtraCharge;
                                if (extraCharge != null)
                                {
                                    _repositoryManager.ExtraChargeRepository.DeleteExtraCharge(extraCharge);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Bill_List_NoBillSelected, StringResource.Close);
                }
                billsToDelete.Clear();
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Requests cancellation on the worker and also sets its IsCancelled flag; GetBills
        /// receives the worker by ref and can observe that flag.
        /// </summary>
        public override void CancelProgress()
        {
            this.BackgroundWorker.CancelAsync();
            this.BackgroundWorker.IsCancelled = true;
        }

        /// <summary>
        /// Runs on the worker thread from ApplyFilter. It reports 1 percent at the start and 100
        /// percent at the end, and the 100 percent is also reported when there is no
        /// ParentViewModel and nothing is loaded.
        /// </summary>
        public void UpdateBillList(BillFilter billFilter)
        {
            if (_bills != null)
            {
                _bills.Clear();
            }
            BackgroundWorker.ReportProgress(1);

            if (ParentViewModel != null)
            {
                // Reading CurrentFirm goes through the parent type dispatch, so an unlisted parent
                // throws there before this null check is reached.
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }
                if (CurrentFirm.CurrentFYInfo == null)
                {
                    throw new ArgumentNullException("CurrentFYInfo");
                }
                // Replaces _bills with a new collection instead of filling the old one, so
                // BillList must be raised afterwards for bindings to pick up the new instance.
                _bills = new AdvObservableCollection<Bill>(_repositoryManager.BillRepository.GetBills(billFilter, ref this.BackgroundWorker));

                _bills.BubbleSort();
                OnPropertyChanged("BillList");

                // The totals are recomputed after the list is replaced, so they always describe
                // the bills that are currently loaded.
                this.UpdateTotals();
            }
            BackgroundWorker.ReportProgress(100);
        }

        /// <summary>
        /// Writes one row to the dataset's Bills table for each bill currently in BillList, in list
        /// order. The date is written as a day-month-year string and the amounts as numbers.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet storeAssistantDataSet = new StoreAssistantDataSet();
            System.Data.DataRow billsRow;
            foreach (Bill bill in this.BillList)
            {
                billsRow = storeAssistantDataSet.Tables["Bills"].NewRow();
                billsRow["BillDate"] = bill.BillDate.ToStringInDDMMYYYYFormat();
                billsRow["BillNumber"] = bill.BillNumber.ToString();
                billsRow["Staff"] = bill.StaffCodeAndStaffNameCombination;
                billsRow["Discount"] = bill.TotalDiscount;
                billsRow["ExtraCharge"] = bill.TotalExtraCharge;
                billsRow["Tax"] = bill.TotalTax;
                billsRow["Amount"] = bill.NetTotal;

                storeAssistantDataSet.Tables["Bills"].Rows.Add(billsRow);
            }

            NavigationActions.ShowBillListReport(this, ref storeAssistantDataSet);

        }

        /// <summary>
        /// A new worker is created on every call, so the handlers below are attached only to this
        /// run. Progress starts at 0 with a loading caption.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.BillList;

            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;

            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateBillList(_billFilter);
            };

            BackgroundWorker.RunWorkerCompleted += (s, args) =>
            {
                CloseProgress();
            };

            // Moves worker progress into the shared progress indicator. UpdateBillList sends 1 and
            // 100.
            BackgroundWorker.ProgressChanged += (s, args) =>
            {
                progress.Indicator = args.ProgressPercentage;
                UpdateProgress();
            };
            // The worker is started before ShowProgress. When the run completes,
            // RunWorkerCompleted calls CloseProgress.
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        /// <summary>
        /// Copies the given filter into the existing _billFilter so the filter view model keeps the
        /// same instance, then refreshes its defaults.
        /// </summary>
        public void SetDefaultFilter(BillFilter billFilter)
        {
            _billFilter.CloneFrom(ref billFilter);
            this.BillFilterViewModel.SetDefaultValues();
            OnPropertyChanged("BillFilterViewModel");
            
        }

        /// <summary>
        /// Removes each bill and inserts the same instance back at its old index, which keeps the
        /// order and replaces the row in place. Bills not found in _bills (IndexOf returns -1) are
        /// skipped.
        /// </summary>
        public void UpdateBills(ref List<Bill> billsToUpdate)
        {
            Int32 billIndex = 0;
            foreach (Bill billToUpdate in billsToUpdate)
            {
                billIndex = _bills.IndexOf(billToUpdate);
                if (billIndex > -1 && billIndex < _bills.Count)
                {
                    _bills.Remove(billToUpdate);
                    _bills.Insert(billIndex, billToUpdate);
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Appends the new bill to the end without sorting, then refreshes the totals.
        /// </summary>
        void OnBillAddition(object sender, BillAddedEventArgs e)
        {
            _bills.Add(e.NewBill);
            UpdateTotals();
        }

        /// <summary>
        /// Removes the row and inserts a copy reloaded by BillId at the same index, so the sort
        /// order and the selection stay on that position. If the bill is not in _bills, only the
        /// totals are refreshed.
        /// </summary>
        void OnBillUpdated(Object sender, BillUpdatedEventArgs e)
        {
            Int32 index = _bills.IndexOf(e.UpdatedBill);
            if (index > -1 && index < _bills.Count)
            {
                _bills.Remove(e.UpdatedBill);
                Bill updatedBill = _repositoryManager.BillRepository.GetBill(e.UpdatedBill.BillId);
                _bills.Insert(index, updatedBill);
                SelectedItem = _bills[index];
            }
            UpdateTotals();
        }

        /// <summary>
        /// Sums each amount over BillList and rounds it to two decimals. For example, tax values
        /// 1.234 and 2.1 sum to 3.334, which is shown as 3.33. Each total then raises
        /// PropertyChanged, because the properties do not raise it themselves.
        /// </summary>
        private void UpdateTotals()
        {
            TotalDiscount = Math.Round(BillList.Sum(b => b.TotalDiscount), 2).Round();
            TotalExtraCharge = Math.Round(BillList.Sum(b => b.TotalExtraCharge), 2);
            TotalTax = Math.Round(BillList.Sum(b => b.TotalTax), 2);
            TotalNetTotal = Math.Round(BillList.Sum(b => b.NetTotal), 2);
            OnPropertyChanged("TotalDiscount");
            OnPropertyChanged("TotalExtraCharge");
            OnPropertyChanged("TotalTax");
            OnPropertyChanged("TotalNetTotal");
        }

        /// <summary>
        /// Used after the edit dialog: it reloads SelectedItem by BillId into the same index and
        /// reselects it. With no selection, only the totals are recomputed.
        /// </summary>
        void OnBillUpdated()
        {
            if (SelectedItem != null)
            {
                Int32 index = _bills.IndexOf(SelectedItem);

                if (index > -1 && index < _bills.Count)
                {
                    Bill updatedBill = _repositoryManager.BillRepository.GetBill(SelectedItem.BillId);
                    _bills.Remove(SelectedItem);
                    _bills.Insert(index, updatedBill);
                    SelectedItem = _bills[index];
                }
            }
            UpdateTotals();
        }

        /// <summary>
        /// Removes the deleted bill by equality with the list entries and recomputes the totals; if
        /// no entry matches, only the totals change.
        /// </summary>
        void OnBillDeleted(object sender, BillDeletedEventArgs e)
        {
            _bills.Remove(e.DeletedBill);
            UpdateTotals();
        }
        #endregion
    }
}
