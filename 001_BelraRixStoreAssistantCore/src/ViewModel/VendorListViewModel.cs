/*
 * Shows and maintains the vendor list of the current firm. ApplyFilter starts a background worker
 * that runs UpdateVendorList, which reloads the list with the shared filter and replaces the
 * collection. From then on, the repository's add, update and delete events keep that collection in
 * step. New and edit open the vendor details dialog. Delete asks twice, then runs on a worker that
 * first moves the vendor's lots to the firm's default vendor, when there is one, and then deletes
 * the vendor. Print turns the shown list into a report. The firm comes from the parent view model,
 * so ParentViewModel must be set before these run.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections;
using System.Windows.Input;
using System.Data;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Report.DataSet;

using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Properties;


namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class VendorListViewModel : WorkspaceViewModel
    {
        #region Fields
        
        #region Objects

        private readonly RepositoryManager _repositoryManager;
        /// <summary>
        /// UpdateVendorList replaces this field as a whole; the event handlers and UpdateVendors
        /// act on whichever collection the field holds when they run.
        /// </summary>
        private AdvObservableCollection<Model.Vendor> _vendors = new AdvObservableCollection<BelraRix.StoreAssistant.Core.Model.Vendor>();
        private BelraRix.StoreAssistant.Core.Model.Vendor _selectedItem;

        /// <summary>
        /// Filter read by ApplyFilter; SetDefaultFilter calls CloneFrom on this object instead of
        /// assigning the field, so the object handed to the filter view model stays the one in use.
        /// </summary>
        private VendorFilter _vendorFilter = new VendorFilter();

        private VendorFilterViewModel _vendorFilterViewModel;

        #endregion

        #region Commands
        
        private RelayCommand _newVendorCommand;
        private RelayCommand _editVendorCommand;
        private RelayCommand _deleteVendorCommand;

        private RelayCommand _printCommand;

        #endregion

        #endregion

        #region Constructors

        public VendorListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null) throw new ArgumentNullException("repositoryManager");

            _repositoryManager = repositoryManager;
            
            // Every vendor added, updated or deleted through the repository is applied to the
            // shown list by the handlers at the end of this class, without a reload.
            _repositoryManager.VendorRepository.VendorAdded += (sender, e) => OnVendorAddition(sender, e);
            _repositoryManager.VendorRepository.VendorUpdated += (sender, e) => OnVendorUpdated(sender, e);
            _repositoryManager.VendorRepository.VendorDeleted += (sender, e) => OnVendorDeleted(sender, e);

            // The filter field is passed by reference, so the filter view model works on the same
            // VendorFilter object that ApplyFilter later reads.
            _vendorFilterViewModel = new VendorFilterViewModel(ref _vendorFilter, _repositoryManager);
            _vendorFilterViewModel.ParentViewModel = this;
            OnPropertyChanged("VendorFilterViewModel");
        }

        #endregion

        #region ICommands

        public ICommand NewVendorCommand
        {
            get
            {
                if (_newVendorCommand == null)
                    _newVendorCommand = new RelayCommand(param => NewVendor());

                return _newVendorCommand;
            }
        }

        public ICommand EditVendorCommand
        {
            get
            {
                if (_editVendorCommand == null)
                    _editVendorCommand = new RelayCommand(param => EditVendor((IList)param), param => this.CanEdit());

                return _editVendorCommand;
            }
        }

        public ICommand DeleteVendorCommand
        {
            get
            {
                if (_deleteVendorCommand == null)
                    _deleteVendorCommand = new RelayCommand(param => DeleteVendor((IList)param), param => this.CanDelete());

                return _deleteVendorCommand;
            }
        }

        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new RelayCommand(param => Print());

                return _printCommand;
            }
        }

        #endregion

        #region Properties

        public AdvObservableCollection<BelraRix.StoreAssistant.Core.Model.Vendor> VendorList
        {
            get { return _vendors; }
            set
            {
                _vendors = value;
                base.OnPropertyChanged("VendorList");
            }
        }
        
        public BelraRix.StoreAssistant.Core.Model.Firm CurrentFirm
        {
            get
            {
                // The parent's runtime type name picks the cast. Only ItemViewModel and
                // MainWndViewModel parents are handled, and any other parent type throws. A null
                // ParentViewModel fails at GetType.
                Type type = ParentViewModel.GetType();
                switch (type.Name)
                {
                    case "ItemViewModel":
                        return ((ItemViewModel)ParentViewModel).CurrentFirm;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                    default:
                        throw new ArgumentNullException("CurrentFirm");
                }
            }
        }

        public BelraRix.StoreAssistant.Core.Model.User CurrentUser
        {
            get
            {
                // Resolved the same way as CurrentFirm, from the same two parent types.
                Type type = ParentViewModel.GetType();
                switch (type.Name)
                {
                    case "ItemViewModel":
                        return ((ItemViewModel)ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public string TitleName
        {
            get
            {
                return BelraRix.StoreAssistant.Core.Properties.StringResource.VendorList;
            }
        }

        public BelraRix.StoreAssistant.Core.Model.Vendor SelectedItem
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

        public VendorFilterViewModel VendorFilterViewModel
        {
            get
            {
                return _vendorFilterViewModel;
            }

            set
            {
                _vendorFilterViewModel = value;
                OnPropertyChanged("VendorFilterViewModel");
            }
        }

        #endregion

        #region Methods

        private bool CanEdit()
        {
            return true;
        }

        private bool CanDelete()
        {
            return true;
        }

        public void NewVendor()
        {
            // The new vendor is tied to the current firm before the dialog sees it; the dialog's
            // view model is disposed once ShowVendorDetailsDialog returns.
            BelraRix.StoreAssistant.Core.Model.Vendor vendor = new BelraRix.StoreAssistant.Core.Model.Vendor();
            vendor.Firm = CurrentFirm;

            VendorViewModel vendorViewModel = new VendorViewModel(ref vendor, _repositoryManager);
            vendorViewModel.ParentViewModel = this;

            NavigationActions.ShowVendorDetailsDialog(vendorViewModel);

            vendorViewModel.Dispose();
        }

        public void EditVendor(IList obj)
        {
            // Editing needs both a selection and exactly one item in the passed list. For example,
            // with three rows selected, the multiple-selection error is shown and no dialog opens.
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {

                    // The vendor is fetched from the repository by the id of the passed item,
                    // rather than the list object itself being handed to the dialog.
                    BelraRix.StoreAssistant.Core.Model.Vendor vendor = _repositoryManager.VendorRepository.GetVendor(((BelraRix.StoreAssistant.Core.Model.Vendor)obj[0]).VendorId);

                    VendorViewModel vendorViewModel = new VendorViewModel(ref vendor, _repositoryManager);
                    vendorViewModel.ParentViewModel = this;

                    NavigationActions.ShowVendorDetailsDialog(vendorViewModel);
                }
                else
                    MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_List_MultipleVendorSelected, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);
            }
            else
                MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_List_NoVendorSelected, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);
        }

        public void DeleteVendor(IList obj)
        {
            // Every passed item is cast to Vendor here, before any check, so the list must hold
            // only vendors.
            List<Vendor> vendorsToDelete = new List<Vendor>();

            foreach (Vendor objVendor in obj)
            {
                vendorsToDelete.Add((Vendor)objVendor);
            }

            // Same rules as editing: a selection, and exactly one vendor in the list; otherwise an
            // error message is shown and nothing is deleted.
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    string vendorDetails = "";
                    // Joins the vendors' ToString texts with a comma and a new line between
                    // entries. With the single vendor allowed here, the text is just that vendor's
                    // own text.
                    for (int i = 0; i < obj.Count; i++)
                    {
                        vendorDetails += vendorsToDelete[i].ToString();
                        if (i < obj.Count - 1)
                        {
                            vendorDetails += GlobalUtilities.Comma;
                            vendorDetails += GlobalUtilities.NewLine;
                        }
                    }

                    // The user must answer Yes twice: first to the list of vendors, then to the
                    // implications text.
                    CustomMessageBoxHelper.MessageBoxResult continueResult = MessageBoxInvoker.Instance.ShowConfirmation(BelraRix.StoreAssistant.Core.Properties.StringResource.Confirm_Vendor_Delete, BelraRix.StoreAssistant.Core.Properties.StringResource.Selected_Vendors, vendorDetails);

                    if (continueResult == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        string implications = BelraRix.StoreAssistant.Core.Properties.StringResource.Vendor_Delete_WithImplications1 + GlobalUtilities.NewLine;

                        continueResult = MessageBoxInvoker.Instance.ShowConfirmation(BelraRix.StoreAssistant.Core.Properties.StringResource.Confirm_Vendor_Delete_WithImplications_Heading, BelraRix.StoreAssistant.Core.Properties.StringResource.Implications, implications);

                        if (continueResult == CustomMessageBoxHelper.MessageBoxResult.Yes)
                        {
                            // The indicator is reset and a new worker is created for this delete.
                            // Cancellation is switched off, which is why ProgressViewModel.Cancel
                            // leaves this worker alone instead of calling CancelAsync on it.
                            progress.Indicator = 0;
                            BackgroundWorker = new AdvBackgroundWorker();
                            BackgroundWorker.IsCancelled = false;
                            BackgroundWorker.WorkerReportsProgress = true;
                            BackgroundWorker.WorkerSupportsCancellation = false;

                            // The worker deletes the first vendor of the list, which the count
                            // check above makes the only one.
                            BackgroundWorker.DoWork += (s, args) => DeleteVendor(vendorsToDelete[0]);
                            BackgroundWorker.RunWorkerCompleted += (s, args) => CloseProgress();
                            // Progress reports from the worker are copied into the progress
                            // indicator, then UpdateProgress is called.
                            BackgroundWorker.ProgressChanged += (s, args) =>
                            {
                                progress.Indicator = args.ProgressPercentage;
                                UpdateProgress();
                            };
                            BackgroundWorker.RunWorkerAsync();

                            // The progress dialog is shown after the worker has started;
                            // CloseProgress runs when the worker completes.
                            ShowProgress(this);
                        }
                    }
                }
                else
                    MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_List_MultipleVendorSelected, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);
            }
            else
                MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_List_NoVendorSelected, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);

            vendorsToDelete.Clear();
        }

        private void DeleteVendor(Model.Vendor vendorToDelete)
        {
            // Stays true unless a lot transfer reports failure; it alone decides whether the
            // vendor is deleted.
            bool success = true;

            try
            {
                // The worker may be null when this runs outside a worker, so progress text and
                // reports are only touched when it exists.
                AdvBackgroundWorker bgWorker = this.BackgroundWorker;
                if (bgWorker != null)
                {
                    progress.Text = BelraRix.StoreAssistant.Core.Properties.StringResource.Updating + GlobalUtilities.Space + BelraRix.StoreAssistant.Core.Properties.StringResource.LotList;
                }

                FYInfoFilter fyInfoFilter = new FYInfoFilter();
                // Financial-year records are fetched for the current firm only; lots are
                // transferred once per year.
                fyInfoFilter.FirmId = CurrentFirm.FirmId;
                
                ObservableCollection<FYInfo> fyInfos = new ObservableCollection<FYInfo>(_repositoryManager.FYInfoRepository.GetFYInfos(fyInfoFilter));

                // Without a default vendor, the lots have nowhere to go, so the transfer loop is
                // skipped entirely.
                if (CurrentFirm.DefaultVendor != null)
                {
                    Vendor defaultVendor = CurrentFirm.DefaultVendor;

                    foreach (FYInfo fyInfoItem in fyInfos)
                    {
                        CategoryFilter categoryFilter = new CategoryFilter();
                        categoryFilter.FirmId = CurrentFirm.FirmId;
                        categoryFilter.IncludeDefaultCategory = true;
                        categoryFilter.ParentCategoryId = 0;

                        // ParentCategoryId 0 together with IncludeDefaultCategory takes every
                        // category of the firm at every depth, so every item's lots are covered.
                        IList<Category> categories = _repositoryManager.CategoryRepository.GetCategories(categoryFilter);

                        foreach (Category categoryItem in categories)
                        {
                            foreach (Item item in categoryItem.Items)
                            {
                                // One filter per item and financial year, built fresh each time.
                                LotFilter lotFilter = new LotFilter(Settings.Default.ExcludeHidden);
                                lotFilter.ItemId = item.ItemId;
                                lotFilter.FYInfo = fyInfoItem;
                                // Covers the year from its StartDate to the date GetEndDateOfYear
                                // derives from it, and only lots of the vendor being deleted.
                                lotFilter.FromLotDate = fyInfoItem.StartDate;
                                lotFilter.ToLotDate = GlobalUtilities.GetEndDateOfYear(fyInfoItem.StartDate);
                                lotFilter.VendorIds.Add(vendorToDelete.VendorId);
                                
                                // The check sits before the transfer. Once a transfer returns
                                // false, the item loop stops, and in every later category the
                                // first item breaks at once, so no further transfer runs and
                                // success stays false. For example, if the second item of the
                                // first category fails, all remaining items, categories and years
                                // transfer nothing.
                                if (!success)
                                    break;
                                success = _repositoryManager.LotRepository.TransferLotsWithinVendors(ref lotFilter,ref defaultVendor,ref bgWorker);
                            }
                        }
                    }
                }

                // With no default vendor nothing was transferred, success is still true, and the
                // vendor is deleted directly.
                if (success)
                {
                    if (bgWorker != null)
                    {
                        progress.Text = BelraRix.StoreAssistant.Core.Properties.StringResource.Deleting + GlobalUtilities.Space + BelraRix.StoreAssistant.Core.Properties.StringResource.Vendor;
                        // Reports 0 before the repository delete and 100 after it; the
                        // ProgressChanged handler copies these values into the indicator.
                        bgWorker.ReportProgress(0);
                    }

                    _repositoryManager.VendorRepository.DeleteVendor(vendorToDelete);

                    if (bgWorker != null)
                    {
                        progress.Text = BelraRix.StoreAssistant.Core.Properties.StringResource.Deleting + GlobalUtilities.Space + BelraRix.StoreAssistant.Core.Properties.StringResource.Vendor;
                        bgWorker.ReportProgress(100);
                    }
                }
                else
                    MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_CanNotDelete, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, transfers or delete is caught and shown with its
                // message. The worker's work therefore ends normally and CloseProgress still runs
                // on completion.
                MessageBoxInvoker.Instance.ShowError(BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Vendor_CanNotDelete, BelraRix.StoreAssistant.Core.Properties.StringResource.Error_Details, ex.Message, BelraRix.StoreAssistant.Core.Properties.StringResource.Close);
            }
        }

        public void Print()
        {
            // Builds a new report dataset from the vendors currently in VendorList, that is, the
            // filtered list as last loaded. Each vendor becomes one row of the Vendors table with
            // name, address and phone, and the dataset goes to the report view.
            StoreAssistantDataSet dataSet = new StoreAssistantDataSet();

            DataRow dataRow;
            foreach (Vendor objVendor in VendorList)
            {
                dataRow = dataSet.Tables["Vendors"].NewRow();
                dataRow["VendorName"] = objVendor.VendorName;
                dataRow["Address"] = objVendor.VendorAddress;
                dataRow["Phone"] = objVendor.VendorPhone;

                dataSet.Tables["Vendors"].Rows.Add(dataRow);
            }

            NavigationActions.ShowVendorListReport(this, ref dataSet);
        }

        public void UpdateVendorList(VendorFilter vendorFilter)
        {
            // Runs as the worker's DoWork, started by ApplyFilter. Without a parent, the list is
            // only cleared and the notification is still raised, which leaves an empty list.
            if (_vendors != null)
                _vendors.Clear();

            if (ParentViewModel != null)
            {
                // CurrentFirm is read here for the check; an unhandled parent type already throws
                // inside the getter.
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }

                // Reports 1 before the load and 100 after it. There is nothing in between unless
                // the repository reports through the worker passed to it.
                BackgroundWorker.ReportProgress(1);
                // A new collection replaces the field rather than the old one being refilled. The
                // worker is passed by reference for the repository call's use. The result is
                // sorted with BubbleSort before the final report.
                _vendors = new AdvObservableCollection<Vendor>(_repositoryManager.VendorRepository.GetVendors(vendorFilter, ref BackgroundWorker));
                _vendors.BubbleSort();
                BackgroundWorker.ReportProgress(100);
            }
            // Needed because the field was replaced: bound views only pick up the new collection
            // after this notification.
            OnPropertyChanged("VendorList");
        }

        public override void CancelProgress()
        {
            // CancelAsync requires WorkerSupportsCancellation, which ApplyFilter sets and the
            // delete worker leaves off; ProgressViewModel.Cancel checks that flag before calling
            // in.
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            // The indicator and text are reset before a new worker is created, so the dialog does
            // not start from an earlier run's values.
            progress.Indicator = 0;
            progress.Text = BelraRix.StoreAssistant.Core.Properties.StringResource.Loading + GlobalUtilities.Space + BelraRix.StoreAssistant.Core.Properties.StringResource.VendorList;

            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            // Loading can be cancelled, unlike deleting, so the progress dialog's cancel button
            // reaches CancelProgress for this worker.
            BackgroundWorker.WorkerSupportsCancellation = true;

            BackgroundWorker.DoWork += (s, args) => UpdateVendorList(_vendorFilter);
            BackgroundWorker.RunWorkerCompleted += (s, args) => CloseProgress();
            BackgroundWorker.ProgressChanged += (s, args) =>
            {
                progress.Indicator = args.ProgressPercentage;

                UpdateProgress();
            };
            BackgroundWorker.RunWorkerAsync();

            ShowProgress(this);
        }

        public void SetDefaultFilter(VendorFilter vendorFilter)
        {
            // The given filter's values are taken into the existing object; then the filter view
            // model is told to set its defaults, and the property change lets bound views refresh.
            _vendorFilter.CloneFrom(ref vendorFilter);
            this.VendorFilterViewModel.SetDefaultValues();
            OnPropertyChanged("VendorFilterViewModel");
        }

        public void UpdateVendors(ref List<BelraRix.StoreAssistant.Core.Model.Vendor> vendorsToUpdate)
        {
            foreach (BelraRix.StoreAssistant.Core.Model.Vendor vendor in vendorsToUpdate)
            {
                // For each vendor found in the list, it is removed and reinserted at the same
                // index. The order stays the same, but observers of the collection see that entry
                // change. Vendors not in the list are skipped.
                int index = _vendors.IndexOf(vendor);
                if (index > -1 && index < _vendors.Count)
                {
                    _vendors.Remove(vendor);
                    _vendors.Insert(index, vendor);
                }
            }
        }

        #region EventHandlers

        private void OnVendorAddition(object sender, VendorAddedEventArgs e)
        {
            // The new vendor is appended at the end of the list.
            _vendors.Add(e.NewVendor);
        }

        private void OnVendorUpdated(object sender, VendorUpdatedEventArgs e)
        {
            // The updated vendor is reinserted at the index it had, and then selected again, so
            // the edited vendor stays in place and ends up as SelectedItem.
            int index = _vendors.IndexOf(e.UpdatedVendor);

            if (index > -1 && index < _vendors.Count)
            {
                _vendors.Remove(e.UpdatedVendor);
                _vendors.Insert(index, e.UpdatedVendor);
                SelectedItem = _vendors[index];
            }
        }

        private void OnVendorDeleted(object sender, VendorDeletedEventArgs e)
        {
            // Removes the deleted vendor from the shown list.
            _vendors.Remove(e.DeletedVendor);
        }

        #endregion

        #endregion
    }
}
