/*
 * Shows a filterable list of firms and the commands to create, edit, delete and load one, and
 * keeps the list in step with the firm repository's added, updated and deleted events. Filtering
 * and deletion both run on a new background worker stored in the inherited BackgroundWorker
 * member, and report through the inherited progress object. A new firm is seeded with a default
 * financial year, staff, tax, vendor and category. A firm is deleted by removing its dependents in
 * a fixed order: bills with their discounts and extra charges, items, categories from the leaves
 * up, vendors and taxes. The firm record itself goes last. The filter object is shared by
 * reference with the filter view model, so what the user edits there is what ApplyFilter queries
 * with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.DataAccess;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;


namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class FirmListViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor. Every read and write goes through it, and it raises the
        /// firm events this list listens to.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;
        /// <summary>
        /// Backing list for FirmList. UpdateFirmList replaces it with a whole new collection, and
        /// the repository event handlers patch it in place.
        /// </summary>
        private AdvObservableCollection<Firm> _firms = new AdvObservableCollection<Firm>();
        private Firm _selectedFirm;
        /// <summary>
        /// The same instance is handed to the filter view model. SetDefaultFilter copies values
        /// into it rather than replacing it, so both sides keep seeing one object.
        /// </summary>
        private FirmFilter _firmFilter = new FirmFilter();
        private FirmFilterViewModel _firmFilterViewModel;

        /// <summary>
        /// Each command is built lazily on first access of its property and then reused.
        /// </summary>
        private RelayCommand _newFirmCommand;
        private RelayCommand _editFirmCommand;
        private RelayCommand _deleteFirmCommand;
        private RelayCommand _loadFirmCommand;
        
        #endregion // Fields

        #region Constructor

        public FirmListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            _repositoryManager = repositoryManager;

            // Each handler is wrapped in a lambda that is not stored, so these subscriptions
            // cannot be removed later with -=. The repository's events hold a reference to this
            // instance for as long as they are subscribed.
            this._repositoryManager.FirmRepository.FirmAdded += (sender, e) => OnFirmAddition(sender, e);
            this._repositoryManager.FirmRepository.FirmUpdated += (sender, e) => OnFirmUpdated(sender, e);
            this._repositoryManager.FirmRepository.FirmDeleted += (sender, e) => OnFirmDeleted(sender, e);
            // The field is passed by ref, so the filter view model receives this very field. The
            // filter it edits is the one ApplyFilter later passes to UpdateFirmList.
            this._firmFilterViewModel = new FirmFilterViewModel(ref this._firmFilter);
            // Gives the filter view model a reference back to this list view model.
            this._firmFilterViewModel.ParentViewModel = this;
            this.OnPropertyChanged("FirmFilterViewModel");
        }

        #endregion

        #region Commands

        public ICommand NewFirmCommand
        {
            get
            {
                if (_newFirmCommand == null)
                {
                    // New firm needs no command parameter. Only this command is built without a
                    // can-execute delegate.
                    _newFirmCommand = new RelayCommand(param => this.NewFirm());
                }
                return _newFirmCommand;
            }
        }

        public ICommand EditFirmCommand
        {
            get
            {
                if (_editFirmCommand == null)
                {
                    // Edit, Delete and Load cast the command parameter to IList, which holds the
                    // items selected in the bound list. A parameter of another type throws
                    // InvalidCastException when the command runs.
                    _editFirmCommand = new RelayCommand(param => this.EditFirm((IList)param), param => this.CanEdit());
                }
                return _editFirmCommand;
            }
        }

        public ICommand DeleteFirmCommand
        {
            get
            {
                if (_deleteFirmCommand == null)
                {
                    _deleteFirmCommand = new RelayCommand(param => this.DeleteFirm((IList)param), param => this.CanDelete());
                }
                return _deleteFirmCommand;
            }
        }

        public ICommand LoadFirmCommand
        {
            get
            {
                if (_loadFirmCommand == null)
                {
                    _loadFirmCommand = new RelayCommand(param => this.LoadFirm((IList)param), param => this.CanLoad());
                }
                return _loadFirmCommand;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter raises FirmList change. UpdateFirmList assigns the field directly and raises
        /// the notification itself.
        /// </summary>
        public AdvObservableCollection<Firm> FirmList
        {
            get
            {
                return _firms;
            }
            set
            {
                _firms = value;
                base.OnPropertyChanged("FirmList");
            }
        }

        /// <summary>
        /// CurrentFirm and CurrentUser read through ParentViewModel cast to MainWndViewModel. A
        /// parent of another type throws InvalidCastException, and a null parent throws
        /// NullReferenceException.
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
            get { return StringResource.FirmList; }
        }

        public Firm SelectedFirm
        {
            get
            {
                return _selectedFirm;
            }
            set
            {
                _selectedFirm = value;
                this.OnPropertyChanged("SelectedFirm");
            }
        }

        public FirmFilterViewModel FirmFilterViewModel
        {
            get 
            {
                return _firmFilterViewModel;
            }
            set
            {
                _firmFilterViewModel = value;
                OnPropertyChanged("FirmFilterViewModel");
            }
        }

        #endregion // Public Properties

        #region Command Methods

        /// <summary>
        /// CanEdit, CanDelete and CanLoad return true, so the commands stay enabled. The selection
        /// checks happen inside EditFirm, DeleteFirm and LoadFirm, which show an error message
        /// instead.
        /// </summary>
        bool CanEdit()
        {
            return true;
        }

        bool CanDelete()
        {
            return true;
        }

        bool CanLoad()
        {
            return true;
        }

        /// <summary>
        /// Seeds a new firm with its default records, all tied to newFirm.FirmId and marked
        /// IsDefault. The tax is added before the category because the category links to the tax's
        /// id once AddTax has run.
        /// </summary>
        private void CreateDefaultEntities(ref Firm newFirm)
        {
            FYInfo curFyInfo = new FYInfo();
            curFyInfo.FirmId = newFirm.FirmId;
            curFyInfo.IsDefault = true;

            // The time is stripped so that today compares against financial-year start dates as a
            // whole day.
            DateTime currentDateTime = DateTime.Now.NullifyTimeComponant();
            // The search starts one calendar year back because today may fall in a year that began
            // last calendar year. Example: with a start of 1 April and today 15 February 2024,
            // 2023 is tried first. If today lies between 1 April 2023 and that date's
            // GetEndDateOfYear, 2023 is chosen; otherwise the loop moves on to 2024. The start day
            // and month must form a valid date for each tried year, or the DateTime constructor
            // throws.
            int firstFinancialYear = DateTime.Now.Year - 1;
            bool foundFYForToday = false;
            while (!foundFYForToday)
            {
                curFyInfo.FYStartYear = firstFinancialYear;
                if (currentDateTime >= new DateTime(firstFinancialYear, newFirm.FYStartMonth, newFirm.FYStartDay) &&
                            currentDateTime <= new DateTime(firstFinancialYear, newFirm.FYStartMonth, newFirm.FYStartDay).GetEndDateOfYear())
                {
                    foundFYForToday = true;
                    // DateInUse is set to the start date of the year found to contain today.
                    curFyInfo.DateInUse = new DateTime(curFyInfo.FYStartYear, newFirm.FYStartMonth, newFirm.FYStartDay);
                }
                else
                {
                    firstFinancialYear++;
                }
            }

            // Each default record is passed by ref, so the repository can update it in place. The
            // default tax's TaxId is checked below for that reason.
            _repositoryManager.FYInfoRepository.AddFYInfo(ref curFyInfo);

            Staff defaultStaff = new Staff();
            defaultStaff.FirmId = newFirm.FirmId;
            defaultStaff.StaffName = StringResource.DefaultStaffName;
            defaultStaff.StaffCode = GlobalUtilities.DefaultStaffCode;
            defaultStaff.IsDefault = true;
            _repositoryManager.StaffRepository.AddStaff(ref defaultStaff);

            Tax defaultTax = new Tax();
            defaultTax.FirmId = newFirm.FirmId;
            defaultTax.TaxName = StringResource.DefaultTaxName;
            defaultTax.TaxCode = GlobalUtilities.DefaultTaxCode;
            defaultTax.IsDefault = true;
            _repositoryManager.TaxRepository.AddTax(ref defaultTax);

            Vendor defaultVendor = new Vendor();
            defaultVendor.FirmId = newFirm.FirmId;
            defaultVendor.VendorName = StringResource.DefaultVendorName;
            defaultVendor.ShortName = StringResource.DefaultVendorShortName;
            defaultVendor.IsDefault = true;          
            _repositoryManager.VendorRepository.AddVendor(ref defaultVendor);

            Category defaultCategory = new Category();
            defaultCategory.FirmId = newFirm.FirmId;
            defaultCategory.CategoryName = StringResource.DefaultCategoryName;
            defaultCategory.IsTaxable = false;
            // The category gets the tax's id only if AddTax left a positive TaxId on the tax
            // object.
            if (defaultTax.TaxId > 0)
            {
                defaultCategory.TaxId = defaultTax.TaxId;
            }
            defaultCategory.IsDefault = true;
            _repositoryManager.CategoryRepository.AddCategory(ref defaultCategory);
        }

        /// <summary>
        /// Asks the worker currently held in BackgroundWorker to cancel and marks it cancelled.
        /// ApplyFilter and DeleteFirm each build a fresh worker with IsCancelled reset to false.
        /// </summary>
        public override void CancelProgress()
        {
            this.BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        /// <summary>
        /// A blank Firm is passed by ref into the dialog's view model. Default entities are created
        /// only when IsNewFirm reads false after ShowFirmDetailsDialog returns. The view model is
        /// disposed on both paths.
        /// </summary>
        public void NewFirm()
        {
            Firm newfirm = new Firm();
            FirmViewModel FirmModelView = new FirmViewModel(ref newfirm, this._repositoryManager);
            NavigationActions.ShowFirmDetailsDialog(FirmModelView);
            if (!FirmModelView.IsNewFirm)
            {
                this.CreateDefaultEntities(ref newfirm);
            }
            FirmModelView.Dispose();
        }

        /// <summary>
        /// Needs a SelectedFirm and exactly one item in obj. The firm is loaded again by id from
        /// the repository, and that object, not the list entry, goes to the dialog.
        /// </summary>
        public void EditFirm(IList obj)
        {
            if (SelectedFirm != null)
            {
                if (obj.Count == 1)
                {
                    Firm firmToLoad = this._repositoryManager.FirmRepository.GetFirm(((Firm)(obj[0])).FirmId);
                    FirmViewModel FirmModelView = new FirmViewModel(ref firmToLoad, this._repositoryManager);
                    NavigationActions.ShowFirmDetailsDialog(FirmModelView);
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_MultipleFirmSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_NoFirmSelected, StringResource.Close);
            }
        }

        public void DeleteFirm(IList obj)
        {
            List<Firm> itemsToDelete = new List<Firm>();
            // Every selected item is cast to Firm here, so an element of another type throws
            // InvalidCastException before any checks run.
            foreach (Firm selectedFirm in obj)
            {
                itemsToDelete.Add(selectedFirm);
            }

            if (SelectedFirm != null)
            {
                // Only one firm can be deleted per call. Two or more selected items get the
                // multiple-selection error, and none are deleted.
                if (obj.Count == 1)
                {
                    string centralMsg = "";

                    // Builds the confirmation text from each firm's ToString, joined by a comma
                    // and a newline. With the single allowed item it is just that firm's text.
                    for (int i = 0; i < obj.Count; i++)
                    {
                        centralMsg += itemsToDelete[i].ToString();
                        if (i < obj.Count - 1)
                        {
                            centralMsg += GlobalUtilities.Comma;
                            centralMsg += GlobalUtilities.NewLine;
                        }
                    }

                    // Deletion needs two Yes answers: first to the list of selected firms, then to
                    // the implications message.
                    CustomMessageBoxHelper.MessageBoxResult result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Firm_Delete, StringResource.Selected_Firms, centralMsg);

                    if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        string bottomMsg = StringResource.Firm_Delete_WithImplications1 + GlobalUtilities.NewLine;
                        result = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Firm_Delete_WithImplications_Heading, StringResource.Implications, bottomMsg);

                        if (result == CustomMessageBoxHelper.MessageBoxResult.Yes)
                        {
                            // A new worker is created for each deletion. It reports progress, but
                            // cancellation is switched off.
                            BackgroundWorker = new AdvBackgroundWorker();
                            this.BackgroundWorker.IsCancelled = false;
                            this.BackgroundWorker.WorkerReportsProgress = true;
                            this.BackgroundWorker.WorkerSupportsCancellation = false;

                            // The work runs the private DeleteFirm overload on the first copied
                            // item. Completion closes the progress display, and progress events
                            // update its indicator.
                            this.BackgroundWorker.DoWork += (s, args) => this.DeleteFirm(itemsToDelete[0]);

                            this.BackgroundWorker.RunWorkerCompleted += (s, args) => this.CloseProgress();

                            this.BackgroundWorker.ProgressChanged += (s, args) =>
                            {
                                this.progress.Indicator = args.ProgressPercentage;
                                this.UpdateProgress();
                            };

                            this.BackgroundWorker.RunWorkerAsync();
                            this.ShowProgress(this);
                        }
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_MultipleFirmSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_NoFirmSelected, StringResource.Close);
            }
            itemsToDelete.Clear();
        }

        /// <summary>
        /// Removes one firm's data in dependency order: bills, then items, then categories, vendors
        /// and taxes, and finally the firm. Any exception is caught and shown with its message.
        /// Nothing here undoes deletions that succeeded before the failure.
        /// </summary>
        private void DeleteFirm(Firm firmToDelete)
        {
            bool isFirmDeletable = true;

            try
            {
                // The worker is copied to a local so it can be passed by ref to GetBills. The
                // other local stays null for GetItems.
                AdvBackgroundWorker myBkWorker = this.BackgroundWorker;
                AdvBackgroundWorker backgroundWorker = null;

                // The firm is re-read by id. If it is no longer found, only the cannot-delete
                // error is shown.
                Firm curFirm = this._repositoryManager.FirmRepository.GetFirm(firmToDelete.FirmId);
                if (curFirm != null)
                {
                    // Delete Bills
                    if (myBkWorker != null)
                    {
                        this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.BillList;
                    }

                    if (myBkWorker != null)
                    {
                        this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.BillList;
                    }

                    FYInfoFilter curFYInfoFilter = new FYInfoFilter();
                    curFYInfoFilter.FirmId = curFirm.FirmId;

                    // Every financial year recorded for the firm drives one round of bill deletion
                    // below.
                    ObservableCollection<FYInfo> fyInfos = new ObservableCollection<FYInfo>(this._repositoryManager.FYInfoRepository.GetFYInfos(curFYInfoFilter));

                    StaffFilter curStaffFilter = new StaffFilter();
                    curStaffFilter.FirmId = curFirm.FirmId;
                    curStaffFilter.IncludeDefaultStaff = true;

                    IList<Staff> staffs = this._repositoryManager.StaffRepository.GetStaffs(curStaffFilter);

                    // Bills are fetched one financial year at a time. Each fetch uses the year's
                    // date window, the ids of every staff member including the default one, and
                    // every lot of the items in every category.
                    foreach (FYInfo curFyInfo in fyInfos)
                    {
                        BillFilter curBillFilter = new BillFilter();
                        curBillFilter.FYInfo = curFyInfo;
                        curBillFilter.FromBillDate = curFyInfo.StartDate;
                        // Each year's window runs from its StartDate to GetEndDateOfYear of that
                        // date.
                        curBillFilter.ToBillDate = curFyInfo.StartDate.GetEndDateOfYear();
                        curBillFilter.StaffIds = staffs.Select(c => c.StaffId).ToList();

                        CategoryFilter curCategoryFilter = new CategoryFilter();
                        curCategoryFilter.FirmId = curFirm.FirmId;
                        curCategoryFilter.IncludeDefaultCategory = true;
                        curCategoryFilter.ParentCategoryId = 0;

                        // Categories are fetched again for every financial year. The lots gathered
                        // from them go into that year's new BillFilter, so lots from one year
                        // never carry into the next.
                        IList<Category> categories = this._repositoryManager.CategoryRepository.GetCategories(curCategoryFilter);

                        // Fill the lot filter
                        foreach (Category cat in categories)
                        {
                            foreach (Item item in cat.Items)
                            {
                                curBillFilter.Lots.AddRange(item.Lots);
                            }
                        }

                        // Load the current bills
                        AdvObservableCollection<Bill> curBills = new AdvObservableCollection<Bill>(this._repositoryManager.BillRepository.GetBills(curBillFilter, ref myBkWorker));
                        for (int currentBillIndex = 0; currentBillIndex < curBills.Count; currentBillIndex++)
                        {
                            // Each bill is reloaded by id, and its Discount and ExtraCharge are
                            // read from the reloaded object. The bill is deleted first, then
                            // whichever of those two records is not null.
                            Bill loadedBill = this._repositoryManager.BillRepository.GetBill(curBills[currentBillIndex].BillId);
                            if (loadedBill != null)
                            {
                                this._repositoryManager.BillRepository.DeleteBill(loadedBill);

                                Discount applicableDiscount = loadedBill.Discount;
                                if (applicableDiscount != null)
                                {
                                    this._repositoryManager.DiscountRepository.DeleteDiscount(applicableDiscount);
                                }

                                ExtraCharge applicableExtraCharge = loadedBill.ExtraCharge;
                                if (applicableExtraCharge != null)
                                {
                                    this._repositoryManager.ExtraChargeRepository.DeleteExtraCharge(applicableExtraCharge);
                                }
                            }
                        }
                    }

                    // Delete Items
                    ItemFilter curItemFilter = new ItemFilter();
                    curItemFilter.FirmId = curFirm.FirmId;
                    CategoryFilter catFilter = new CategoryFilter();
                    catFilter.FirmId = curFirm.FirmId;
                    catFilter.IncludeDefaultCategory = true;
                    catFilter.ParentCategoryId = 0;
                    // The same category query supplies the category ids for the item filter. Its
                    // result is reused below as the list of categories to delete.
                    IList<Category> cats = this._repositoryManager.CategoryRepository.GetCategories(catFilter);
                    foreach (Category curCat in cats)
                    {
                        curItemFilter.CategoryIds.Add(curCat.CategoryId);
                    }

                    // Items are fetched across all category ids without a progress
                    // worker, and are all removed before any category is removed.
                    IList<Item> items = this._repositoryManager.ItemRepository.GetItems(curItemFilter, ref backgroundWorker);
                    for (int i = 0; i < items.Count; i++)
                    {
                        Item loadedItem = this._repositoryManager.ItemRepository.GetItem(items[i].ItemId);
                        if (loadedItem != null)
                        {
                            this._repositoryManager.ItemRepository.DeleteItem(loadedItem);
                        }
                    }

                    // The category ids are copied into a list that shrinks as categories are
                    // deleted.
                    List<long> childCategoryIdsList = new List<long>();
                    for (int currentIndex = 0; currentIndex < cats.Count; currentIndex++)
                    {
                        childCategoryIdsList.Add(cats[currentIndex].CategoryId);
                    }

                    // Categories are deleted from the leaves up. A category with no children is
                    // deleted and dropped from the list; one with children is skipped by moving
                    // the index forward; an id that no longer loads is dropped. Example with ids
                    // [A, B], where B is A's child: A is skipped, B is deleted, and the index (1)
                    // now equals the count (1), so it wraps to 0. A is then reloaded and deleted
                    // once it reports no children. The loop exits only when the list is empty.
                    int currentCategoryIndex = 0;
                    while (childCategoryIdsList.Count > 0)
                    {
                        if (currentCategoryIndex >= 0 && currentCategoryIndex < childCategoryIdsList.Count)
                        {
                            Category loadedCategory = this._repositoryManager.CategoryRepository.GetCategory(childCategoryIdsList[currentCategoryIndex]);
                            if (loadedCategory != null)
                            {
                                if (loadedCategory.ChildrenCategoryIds.Count == 0)
                                {
                                    this._repositoryManager.CategoryRepository.DeleteCategory(loadedCategory);
                                    childCategoryIdsList.RemoveAt(currentCategoryIndex);
                                }
                                else
                                {
                                    currentCategoryIndex++;
                                }
                            }
                            else
                            {
                                childCategoryIdsList.RemoveAt(currentCategoryIndex);
                            }
                        }
                        else
                        {
                            // This branch runs only when the index is outside the list. The index
                            // never goes negative, so this means it passed the end and restarts at
                            // 0.
                            if (currentCategoryIndex >= childCategoryIdsList.Count)
                                currentCategoryIndex = 0;
                        }
                    }

                    // Delete Vendors
                    VendorFilter curVendorFilter = new VendorFilter();
                    curVendorFilter.FirmId = firmToDelete.FirmId;
                    curVendorFilter.IncludeDefaultVendor = true;
                    // Vendors are fetched with the BackgroundWorker member itself passed by ref,
                    // unlike the local copy used for bills.
                    ObservableCollection<Vendor> vendors = new ObservableCollection<Vendor>(this._repositoryManager.VendorRepository.GetVendors(curVendorFilter, ref this.BackgroundWorker));
                    for (int i = 0; i < vendors.Count; i++)
                    {
                        Vendor loadedVendor = this._repositoryManager.VendorRepository.GetVendor(vendors[i].VendorId);
                        if (loadedVendor != null)
                        {
                            this._repositoryManager.VendorRepository.DeleteVendor(loadedVendor);
                        }
                    }

                    // Delete Taxes
                    TaxFilter curTaxFilter = new TaxFilter();
                    curTaxFilter.FirmId = curFirm.FirmId;
                    curTaxFilter.IncludeDefaultTax = true;
                    ObservableCollection<Tax> taxes = new ObservableCollection<Tax>(this._repositoryManager.TaxRepository.GetTaxes(curTaxFilter));
                    for (int i = 0; i < taxes.Count; i++)
                    {
                        Tax loadedTax = this._repositoryManager.TaxRepository.GetTax(taxes[i].TaxId);
                        if (loadedTax != null)
                        {
                            this._repositoryManager.TaxRepository.DeleteTax(loadedTax);
                        }
                    }

                    if (isFirmDeletable)
                    {
                        if (myBkWorker != null)
                        {
                            this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Firm;
                            // Progress is reported at 0 just before the firm record is deleted and
                            // at 100 just after, while the progress text names the firm step.
                            myBkWorker.ReportProgress(0);
                        }

                        this._repositoryManager.FirmRepository.DeleteFirm(firmToDelete);

                        if (myBkWorker != null)
                        {
                            this.progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Firm;
                            myBkWorker.ReportProgress(100);
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_CanNotDelete, StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_CanNotDelete, StringResource.Close);
                }
            }
            catch (Exception ex)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_CanNotDelete, StringResource.Error_Details, ex.Message, StringResource.Close);
            }
        }

        /// <summary>
        /// Throws when there is no parent, and shows errors for no selection or a multi-item
        /// selection. On success, MainWndViewModel.LoadFirm is asked to load the firm by id. If it
        /// returns true, this workspace closes itself through CloseCommand; if false, the loading
        /// error is shown.
        /// </summary>
        public void LoadFirm(IList obj)
        {
            if (ParentViewModel == null)
            {
                throw new ArgumentNullException("ParentViewModel");
            }
            else
            {
                if (SelectedFirm != null)
                {
                    if (obj.Count == 1)
                    {
                        Firm firmToLoad = (Firm)obj[0];
                        if (((MainWndViewModel)ParentViewModel).LoadFirm(firmToLoad.FirmId))
                        {
                            this.CloseCommand.Execute(null);
                        }
                        else
                        {
                            MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_Loading_Failed, StringResource.Close);
                        }
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_MultipleFirmSelected, StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_List_NoFirmSelected, StringResource.Close);
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the progress display, then runs UpdateFirmList with the shared filter on a new
        /// worker. Unlike deletion, this worker supports cancellation, so CancelProgress can reach
        /// it.
        /// </summary>
        public void ApplyFilter()
        {
            this.progress.Indicator = 0;
            this.progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.FirmList;

            this.BackgroundWorker = new AdvBackgroundWorker();
            this.BackgroundWorker.IsCancelled = false;
            this.BackgroundWorker.WorkerReportsProgress = true;
            this.BackgroundWorker.WorkerSupportsCancellation = true;

            this.BackgroundWorker.DoWork += (s, args) => this.UpdateFirmList(this._firmFilter);
            this.BackgroundWorker.RunWorkerCompleted += (s, args) => this.CloseProgress();
            this.BackgroundWorker.ProgressChanged += (s, args) =>
            {
                this.progress.Indicator = args.ProgressPercentage;
                this.UpdateProgress();
            };

            this.BackgroundWorker.RunWorkerAsync();
            this.ShowProgress(this);
        }

        /// <summary>
        /// Uses this.BackgroundWorker for progress, so it expects a worker that reports progress,
        /// as ApplyFilter sets up. The old list is cleared and then replaced by a new collection
        /// built from the repository. Progress goes 1 before the query and 100 after, and FirmList
        /// change is raised because the setter is bypassed.
        /// </summary>
        public void UpdateFirmList(FirmFilter firmFilter)
        {
            if (firmFilter == null)
            {
                throw new ArgumentNullException("firmFilter");
            }

            if (_firms != null)
            {
                _firms.Clear();
            }

            this.BackgroundWorker.ReportProgress(1);
            _firms = new AdvObservableCollection<Firm>(this._repositoryManager.FirmRepository.GetFirms(firmFilter));
            this.BackgroundWorker.ReportProgress(100);

            OnPropertyChanged("FirmList");
        }

        /// <summary>
        /// Copies the given filter's values into the shared filter rather than swapping the
        /// instance, then has the filter view model reset its fields from it.
        /// </summary>
        public void SetDefaultFilter(FirmFilter firmFilter)
        {
            this._firmFilter.CloneFrom(ref firmFilter);
            this.FirmFilterViewModel.SetDefaultValues();
            OnPropertyChanged("FirmFilterViewModel");
        }

        public void UpdateFirms(ref List<Firm> firmsToUpdate)
        {
            // Each matching entry is removed and the passed instance is inserted at the same
            // index, so the list keeps its order. For example, a firm found at index 3 goes back
            // in at index 3. Matching uses the collection's IndexOf, so the passed object replaces
            // the equal entry that was there.
            foreach (Firm updatedFirm in firmsToUpdate)
            {
                int index = this._firms.IndexOf(updatedFirm);
                if ((index > -1) && (index < this._firms.Count))
                {
                    this._firms.Remove(updatedFirm);
                    this._firms.Insert(index, updatedFirm);
                }
            }
        }

        private void OnFirmAddition(object sender, FirmAddedEventArgs e)
        {
            // A new firm is appended at the end, whether or not it matches the current filter.
            this._firms.Add(e.NewFirm);
        }

        private void OnFirmUpdated(object sender, FirmUpdatedEventArgs e)
        {
            // Uses the same remove-and-reinsert replacement as UpdateFirms, then selects the
            // replaced entry.
            int index = this._firms.IndexOf(e.UpdatedFirm);
            if ((index > -1) && (index < this._firms.Count))
            {
                this._firms.Remove(e.UpdatedFirm);
                this._firms.Insert(index, e.UpdatedFirm);
                this.SelectedFirm = _firms[index];
            }

            // If the updated firm is the one currently loaded in the main window, the main window
            // is asked to refresh it. Reading CurrentFirm requires ParentViewModel to be a
            // MainWndViewModel.
            if ((this.CurrentFirm != null) && (e.UpdatedFirm.FirmId == this.CurrentFirm.FirmId))
            {
                ((MainWndViewModel)ParentViewModel).UpdateCurrentFirm();
            }
        }

        private void OnFirmDeleted(object sender, FirmDeletedEventArgs e)
        {
            // Removes the matching entry so the deleted firm disappears from the list.
            this._firms.Remove(e.DeletedFirm);
        }

        #endregion

    }
}
