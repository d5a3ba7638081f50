/*
 * Backs the staff list screen. It loads the current firm's staff through the repository manager on
 * a background worker, and keeps the bound collection in step with the repository's added, updated
 * and deleted events. It also exposes commands to create, edit, delete and print staff. Creating a
 * staff opens a details dialog, then adds an incentive rate for each non-default financial year.
 * Deleting handles one selected staff on a background worker: bills move to the firm's default
 * staff year by year, then the incentive rates go, and the staff itself goes only if every earlier
 * step succeeded.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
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
using MessageBoxResult = BelraRix.StoreAssistant.Core.Tool.CustomMessageBoxHelper.MessageBoxResult;

#endregion

// Resharper disable once CheckNamespace
namespace BelraRix.StoreAssistant.Core.ViewModel
{
    // StaffListViewModel : ViewModel For StaffList In Wpf
    public class StaffListViewModel : WorkspaceViewModel
    {
        readonly RepositoryManager _repositoryManager;

        /// <summary>
        /// Starts as an empty collection, so the repository event handlers and the Clear in
        /// UpdateStaffList have an instance to act on before the first load. UpdateStaffList later
        /// swaps in a new instance.
        /// </summary>
        AdvObservableCollection<Staff> _staffs = new AdvObservableCollection<Staff>();
        Staff _selectedItem;
        /// <summary>
        /// This same instance is handed by ref to the filter view model, and ApplyFilter passes it
        /// to UpdateStaffList. SetDefaultFilter copies values into it rather than replacing it, so
        /// the instance stays shared.
        /// </summary>
        StaffFilter _staffFilter = new StaffFilter();
        StaffFilterViewModel _staffFilterViewModel;

        RelayCommand _newStaffCommand;
        RelayCommand _editStaffCommand;
        RelayCommand _deleteStaffCommand;
        RelayCommand _printCommand;

        public StaffListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");

            _repositoryManager = repositoryManager;
            // The handlers are anonymous lambdas, so these subscriptions cannot be removed later.
            // They keep _staffs in step with changes made anywhere through the same
            // StaffRepository.
            _repositoryManager.StaffRepository.StaffAdded += (sender, e) => OnStaffAddition(sender, e);
            _repositoryManager.StaffRepository.StaffUpdated += (sender, e) => OnStaffUpdated(sender, e);
            _repositoryManager.StaffRepository.StaffDeleted += (sender, e) => OnStaffDeleted(sender, e);

            // The filter view model gets this as its parent. The StaffFilterViewModel change is
            // raised at once so a view already bound sees the instance.
            _staffFilterViewModel = new StaffFilterViewModel(ref _staffFilter) { ParentViewModel = this };
            OnPropertyChanged("StaffFilterViewModel");
        }

        #region Commands

        /// <summary>
        /// Each command is created on first access and cached, so bindings always get the same
        /// RelayCommand instance.
        /// </summary>
        public ICommand NewStaffCommand
        {
            get { return _newStaffCommand ?? (_newStaffCommand = new RelayCommand(param => NewStaff())); }
        }

        public ICommand EditStaffCommand
        {
            // The command parameter is cast to IList before EditStaff runs, so a parameter of any
            // other type throws on execute. CanEdit always returns true, so the command is always
            // enabled and EditStaff does the selection checks itself.
            get { return _editStaffCommand ?? (_editStaffCommand = new RelayCommand(param => EditStaff((IList)param), param => CanEdit())); }
        }

        public ICommand DeleteStaffCommand
        {
            get { return _deleteStaffCommand ?? (_deleteStaffCommand = new RelayCommand(param => DeleteStaff((IList)param), param => CanDelete())); }
        }

        public ICommand PrintCommand
        {
            get { return _printCommand ?? (_printCommand = new RelayCommand(param => Print())); }
        }

        #endregion

        #region Public Properties

        public AdvObservableCollection<Staff> StaffList
        {
            get
            {
                return _staffs;
            }
            set
            {
                _staffs = value;
                OnPropertyChanged("StaffList");
            }
        }

        /// <summary>
        /// Reads the firm from the parent, which must be a MainWndViewModel. A null parent or a
        /// parent of another type makes this getter throw.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return ((MainWndViewModel)ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((MainWndViewModel)ParentViewModel).CurrentUser;
            }
        }

        public string TitleName
        {
            get
            {
                return StringResource.StaffList;
            }
        }

        public Staff SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public StaffFilterViewModel StaffFilterViewModel
        {
            get
            {
                return _staffFilterViewModel;
            }
            set
            {
                _staffFilterViewModel = value;
                OnPropertyChanged("StaffFilterViewModel");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Always true; the real checks (a selected item, exactly one item) run inside EditStaff
        /// and DeleteStaff and report errors there.
        /// </summary>
        bool CanEdit()
        {
            return true;
        }

        bool CanDelete()
        {
            return true;
        }

        /// <summary>
        /// The Staff is passed by ref to StaffViewModel, so the dialog works on this object and
        /// staff.StaffId is read from it after the dialog closes.
        /// </summary>
        public void NewStaff()
        {
            var staff = new Staff { Firm = CurrentFirm };
            var viewModel = new StaffViewModel(ref staff, _repositoryManager) { ParentViewModel = this };
            NavigationActions.ShowStaffDetailsDialog(viewModel);
            // The incentive rates are added only when IsNewStaff is false once the dialog has
            // returned.
            if (!viewModel.IsNewStaff)
            {
                _repositoryManager.StaffRepository.GetStaff(staff.StaffId);

                var fyInfoFilter1 = new FYInfoFilter();
                fyInfoFilter1.FirmId = CurrentFirm.FirmId;
                var fyInfoList1 = _repositoryManager.FYInfoRepository.GetFYInfos(fyInfoFilter1);
                // Default financial years are skipped. Example: a firm with three financial years,
                // one marked default, gets two IncentiveRate rows for the new staff.
                foreach (var fyInfo1 in fyInfoList1)
                {
                    if (fyInfo1.IsDefault == false)
                    {
                        var incentive = new IncentiveRate();
                        incentive.StaffId = staff.StaffId;
                        incentive.FYInfoId = fyInfo1.FYInfoId;
                        _repositoryManager.IncentiveRateRepository.AddIncentiveRate(ref incentive);
                    }
                }
            }
            // The dialog view model is disposed whether or not the incentive rates were added.
            viewModel.Dispose();
        }

        public void EditStaff(IList obj)
        {
            if (SelectedItem != null)
            {
                // Editing needs both a SelectedItem and exactly one item in the parameter list.
                // Otherwise one of the two error messages below is shown.
                if (obj.Count == 1)
                {
                    // The staff is fetched again by id, so the dialog edits the repository's copy
                    // rather than the row object in the list.
                    var staffToEdit = _repositoryManager.StaffRepository.GetStaff(((Staff)obj[0]).StaffId);
                    var viewModel = new StaffViewModel(ref staffToEdit, _repositoryManager) { ParentViewModel = this };
                    NavigationActions.ShowStaffDetailsDialog(viewModel);
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_List_MultipleStaffSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_List_NoStaffSelected, StringResource.Close);
            }
        }

        public void DeleteStaff(IList obj)
        {
            // The selected items are copied first; the foreach casts each to Staff, so a non-Staff
            // item throws here.
            var staffsToDelete = new List<Staff>();
            foreach (Staff staff in obj)
            {
                staffsToDelete.Add(staff);
            }

            if (SelectedItem != null)
            {
                // Only a single staff can be deleted; a multi-selection gets the same error as in
                // EditStaff.
                if (obj.Count == 1)
                {
                    var message = "";
                    // Builds the confirmation text, separating names with a comma and a new line.
                    // With the single allowed item, i < obj.Count - 1 is 0 < 0, so the message is
                    // just that staff's ToString.
                    for (var i = 0; i < obj.Count; i++)
                    {
                        message += staffsToDelete[i].ToString();
                        if (i < obj.Count - 1)
                        {
                            message += GlobalUtilities.Comma;
                            message += GlobalUtilities.NewLine;
                        }
                    }

                    // Two confirmations are needed: one listing the selected staff, then one
                    // describing the implications. Any answer other than Yes on the second returns
                    // before any work starts.
                    var result1 = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Staff_Delete, StringResource.Selected_Staffs, message);
                    if (result1 == MessageBoxResult.Yes)
                    {
                        var implications = StringResource.Staff_Delete_WithImplications1 + GlobalUtilities.NewLine;
                        var implicationResult2 = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Staff_Delete_WithImplications_Heading, StringResource.Implications, implications);
                        if (implicationResult2 != MessageBoxResult.Yes) return;

                        {
                            progress.Indicator = 0;
                            // A new worker is built for each delete, with cancellation turned off,
                            // and its handlers are attached before RunWorkerAsync so no progress
                            // or completion event is missed.
                            BackgroundWorker = new AdvBackgroundWorker
                            {
                                IsCancelled = false,
                                WorkerReportsProgress = true,
                                WorkerSupportsCancellation = false
                            };
                            BackgroundWorker.DoWork += ((s, args) =>
                            {
                                // Only the first copied staff is deleted, which matches the
                                // single-item check above.
                                DeleteStaff(staffsToDelete[0]);
                            });
                            BackgroundWorker.RunWorkerCompleted += ((s, args) =>
                            {
                                CloseProgress();
                            });
                            BackgroundWorker.ProgressChanged += ((s, args) =>
                            {
                                progress.Indicator = args.ProgressPercentage;
                                UpdateProgress();
                            });
                            BackgroundWorker.RunWorkerAsync();
                            ShowProgress(this);
                        }
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_List_MultipleStaffSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_List_NoStaffSelected, StringResource.Close);
            }
            staffsToDelete.Clear();
        }

        void DeleteStaff(Staff staffToDelete)
        {
            // result starts false, so the delete path also fails with Error_Staff_CanNotDelete
            // when the firm has no DefaultStaff or no financial years. In those cases no bill
            // transfer runs to set it true.
            var result = false;
            try
            {
                var backgroundWorker = BackgroundWorker;
                // The progress text is set only when a worker exists; it names the bill list
                // because bills are the first thing moved.
                if (backgroundWorker != null)
                    progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.BillList;
                var financialYearFilter = new FYInfoFilter();
                financialYearFilter.FirmId = CurrentFirm.FirmId;
                var financialYearsList = new ObservableCollection<FYInfo>(_repositoryManager.FYInfoRepository.GetFYInfos(financialYearFilter));

                if (CurrentFirm.DefaultStaff != null)
                {
                    var defaultStaff = CurrentFirm.DefaultStaff;
                    foreach (var financialYear in financialYearsList)
                    {
                        var billFilter = new BillFilter();
                        billFilter.FYInfo = financialYear;
                        billFilter.FromBillDate = financialYear.StartDate;
                        // Each pass covers one financial year, from its StartDate to
                        // GetEndDateOfYear(StartDate), limited to the staff being deleted.
                        billFilter.ToBillDate = GlobalUtilities.GetEndDateOfYear(financialYear.StartDate);
                        billFilter.StaffIds.Add(staffToDelete.StaffId);

                        var categoryFilter = new CategoryFilter();
                        categoryFilter.FirmId = CurrentFirm.FirmId;
                        categoryFilter.IncludeDefaultCategory = true;
                        categoryFilter.ParentCategoryId = 0;
                        var categories = _repositoryManager.CategoryRepository.GetCategories(categoryFilter);

                        // Every lot of every item in every category (ParentCategoryId 0,
                        // default category included) is added to the filter, so the transfer is
                        // not narrowed by category. The categories are fetched again for every
                        // financial year.
                        foreach (var category in categories)
                        {
                            foreach (var item in category.Items)
                            {
                                billFilter.Lots.AddRange(item.Lots);
                            }
                        }

                        // The loop stops at the first financial year whose transfer fails, so the
                        // incentive and staff deletes go ahead only if every year succeeds.
                        result = _repositoryManager.BillRepository.TransferBillsWithinStaffs(ref billFilter, ref defaultStaff, ref backgroundWorker);
                        if (result == false)
                            break;
                    }
                }

                if (backgroundWorker != null)
                {
                    progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.IncentiveList;
                    backgroundWorker.ReportProgress(0);
                }
                // Incentive rates are removed only after every bill transfer succeeded. The staff
                // is fetched again so its IncentiveRates collection is read from the repository.
                if (result)
                {
                    var staff = _repositoryManager.StaffRepository.GetStaff(staffToDelete.StaffId);
                    foreach (var incentiveRate1 in staff.IncentiveRates)
                    {
                        var incentiveRate = _repositoryManager.IncentiveRateRepository.GetIncentiveRate(incentiveRate1.IncentiveRateId);
                        // When GetIncentiveRate returns null, that rate is skipped and result
                        // keeps its previous value. A staff with no incentive rates leaves result
                        // true from the transfers.
                        if (incentiveRate != null)
                            result = _repositoryManager.IncentiveRateRepository.DeleteIncentiveRate(incentiveRate);
                        if (result == false)
                            break;
                    }
                    backgroundWorker.ReportProgress(100);
                    if (result)
                    {
                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Staff;
                            backgroundWorker.ReportProgress(0);
                        }

                        // The staff row is deleted last, after its bills have moved and its
                        // incentive rates are gone. The repository's StaffDeleted event then
                        // removes it from _staffs through OnStaffDeleted.
                        _repositoryManager.StaffRepository.DeleteStaff(staffToDelete);
                        if (backgroundWorker != null)
                        {
                            progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Staff;
                            backgroundWorker.ReportProgress(100);
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_CanNotDelete, StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_CanNotDelete, StringResource.Close);
                }
            }
            catch (Exception ex)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Staff_CanNotDelete, StringResource.Error_Details, ex.Message, StringResource.Close);
            }
        }

        public void Print()
        {
            // Builds the report from StaffList as currently loaded, so the printout follows the
            // active filter. Each staff must have a non-null IncentiveRate, because its Rate is
            // read for the row.
            var ds = new StoreAssistantDataSet();
            foreach (var staff in StaffList)
            {
                var dr = ds.Tables["Staffs"].NewRow();
                dr["StaffName"] = staff.StaffName;
                dr["Code"] = staff.StaffCode;
                dr["IncentiveRate"] = staff.IncentiveRate.Rate;
                dr["Phone"] = staff.StaffPhone;
                ds.Tables["Staffs"].Rows.Add(dr);
            }
            NavigationActions.ShowStaffListReport(this, ref ds);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs inside the ApplyFilter worker, so BackgroundWorker is the one ApplyFilter just
        /// created and ReportProgress can be called on it.
        /// </summary>
        public void UpdateStaffList(StaffFilter staffFilter)
        {
            // The old collection is cleared before being replaced, so views still bound to the old
            // instance show it empty.
            if (_staffs != null)
            {
                _staffs.Clear();
            }

            // Without a parent no firm can be read, so the list stays empty. StaffList is still
            // raised below so the view refreshes.
            if (ParentViewModel != null)
            {
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }

                BackgroundWorker.ReportProgress(1);
                // A new collection instance replaces _staffs instead of being filled in place.
                // Raising StaffList afterwards is what makes bindings switch to it.
                _staffs = new AdvObservableCollection<Staff>(_repositoryManager.StaffRepository.GetStaffs(staffFilter));

                BackgroundWorker.ReportProgress(100);
            }
            OnPropertyChanged("StaffList");
        }

        /// <summary>
        /// Asks the current worker to cancel and sets its IsCancelled flag. It acts on whichever
        /// worker was created last, ApplyFilter's or DeleteStaff's.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        #endregion

        #region Events

        /// <summary>
        /// Each call builds a fresh worker with cancellation enabled and wires its handlers before
        /// starting it. The progress window is shown after RunWorkerAsync, and RunWorkerCompleted
        /// closes it.
        /// </summary>
        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.StaffList;
            BackgroundWorker = new AdvBackgroundWorker
            {
                IsCancelled = false,
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            BackgroundWorker.DoWork += ((s, args) =>
            {
                UpdateStaffList(_staffFilter);
            });
            BackgroundWorker.RunWorkerCompleted += ((s, args) =>
            {
                CloseProgress();
            });
            BackgroundWorker.ProgressChanged += ((s, args) =>
            {
                progress.Indicator = args.ProgressPercentage;
                UpdateProgress();
            });
            BackgroundWorker.RunWorkerAsync();
            ShowProgress(this);
        }

        /// <summary>
        /// Copies the given filter into the existing _staffFilter instead of assigning it, so the
        /// instance shared with the filter view model stays the same. The filter view model then
        /// resets its own defaults.
        /// </summary>
        public void SetDefaultFilter(StaffFilter staffFilter)
        {
            var filter = staffFilter;
            _staffFilter.CloneFrom(ref filter);
            this.StaffFilterViewModel.SetDefaultValues();
            OnPropertyChanged("StaffFilterViewModel");
        }

        /// <summary>
        /// Each staff found in the list is removed and reinserted at the same index, making the
        /// collection raise remove and add notifications so bound rows redraw. Example: a staff at
        /// index 3 goes back at index 3. Staff not found by IndexOf are ignored.
        /// </summary>
        public void UpdateStaffs(ref List<Staff> staffsToUpdate)
        {
            foreach (var staff2 in staffsToUpdate)
            {
                var index = _staffs.IndexOf(staff2);
                if (index > -1 && index < _staffs.Count)
                {
                    _staffs.Remove(staff2);
                    _staffs.Insert(index, staff2);
                }
            }
        }

        /// <summary>
        /// New staff are appended whether or not they match the current filter.
        /// </summary>
        void OnStaffAddition(object sender, StaffAddedEventArgs e)
        {
            _staffs.Add(e.NewStaff);
        }

        /// <summary>
        /// Same remove-and-reinsert refresh as UpdateStaffs; an updated staff not in the list is
        /// ignored and the selection is left alone.
        /// </summary>
        void OnStaffUpdated(object sender, StaffUpdatedEventArgs e)
        {
            var index = _staffs.IndexOf(e.UpdatedStaff);
            if (index > -1 && index < _staffs.Count)
            {
                _staffs.Remove(e.UpdatedStaff);
                _staffs.Insert(index, e.UpdatedStaff);
                // The reinserted staff becomes the selection again, since removing it from the
                // collection can clear a bound selection.
                SelectedItem = _staffs[index];
            }
        }

        /// <summary>
        /// Removes the deleted staff from the list by the collection's equality on Staff.
        /// </summary>
        void OnStaffDeleted(object sender, StaffDeletedEventArgs e)
        {
            _staffs.Remove(e.DeletedStaff);
        }

        #endregion
    }
}
