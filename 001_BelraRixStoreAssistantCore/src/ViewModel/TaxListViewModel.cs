/*
 * Presents the taxes of the current firm, keeps the displayed collection in step with the
 * repository's add, update and delete events, and offers commands to create, edit and delete a
 * tax. Loading and deleting each run on a newly created AdvBackgroundWorker, with progress
 * percentages forwarded to the inherited progress display. ApplyFilter queries with the filter
 * stored by SetDefaultFilter. The current firm and user come from the parent view model, which
 * most members need to have set. Deleting a tax first moves its categories onto the firm's default
 * tax and only then removes the tax.
 */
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
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class TaxListViewModel : WorkspaceViewModel
    {
        #region Private Fields

        /// <summary>
        /// Source of taxes and categories; it also raises the tax events the constructor subscribes
        /// to.
        /// </summary>
        private readonly RepositoryManager _repositoryManager;

        private Tax _selectedItem;
        private RelayCommand _newTaxCommand;
        private RelayCommand _editTaxCommand;
        private RelayCommand _deleteTaxCommand;
        private RelayCommand _printCommand;

        /// <summary>
        /// Collection bound to the view. UpdateTaxList replaces this instance, so code should read
        /// the field each time rather than keep a reference; the event handlers below do so and
        /// always act on the newest collection.
        /// </summary>
        private AdvObservableCollection<Tax> _taxes = new AdvObservableCollection<Tax>();

        /// <summary>
        /// Filter that ApplyFilter passes to the repository; its values arrive through
        /// SetDefaultFilter.
        /// </summary>
        private TaxFilter _taxFilter = new TaxFilter();

        #endregion Private Fields


        #region Constructor

        public TaxListViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }

            _repositoryManager = repositoryManager;

            // These handlers keep TaxList current when the repository reports a tax being added,
            // changed or deleted.
            _repositoryManager.TaxRepository.TaxAdded += (sender, e) => OnTaxAddition(sender, e);
            _repositoryManager.TaxRepository.TaxUpdated += (sender, e) => OnTaxUpdated(sender, e);
            _repositoryManager.TaxRepository.TaxDeleted += (sender, e) => OnTaxDeleted(sender, e);

        }

    #endregion Constructor

        #region Commanding

        /// <summary>
        /// Commands are built on first access and reused. CanExecute for a new tax runs
        /// CanAddNewTax, which queries the repository each time it is evaluated.
        /// </summary>
        public ICommand NewTaxCommand
        {
        get
        {
        if (_newTaxCommand == null)
        {
        _newTaxCommand = new RelayCommand(param => NewTax(), param => CanAddNewTax());
        }

        return _newTaxCommand;
        }
        }

        public ICommand EditTaxCommand
        {
        get
        {
        if (_editTaxCommand == null)
        {
        // The command parameter is cast directly to IList and is expected to hold the selected
        // rows.
        _editTaxCommand = new RelayCommand(param => EditTax((IList)param), param => CanEdit());
        }

        return _editTaxCommand;
        }
        }

        public ICommand DeleteTaxCommand
        {
        get
        {
        if (_deleteTaxCommand == null)
        {
        _deleteTaxCommand = new RelayCommand(param => DeleteTax((IList)param), param => CanDelete());
        }

        return _deleteTaxCommand;
        }
        }

        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(param => Print());
                }

                return _printCommand;
            }
        }

        #endregion Commanding

        #region Common Properties

        public AdvObservableCollection<Tax> TaxList
        {
            get
            {
                return _taxes;
            }

            set
            {
                _taxes = value;
                OnPropertyChanged("TaxList");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Picks the parent by the exact runtime type name of ParentViewModel. Any other
                // parent, a subclass included, throws ArgumentNullException, and a null parent
                // makes GetType throw NullReferenceException.
                switch (ParentViewModel.GetType().Name)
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


        public User CurrentUser
        {
            get
            {
                // Uses the same type-name dispatch as CurrentFirm.
                switch (ParentViewModel.GetType().Name)
                {
                    case "ItemViewModel":
                        return ((ItemViewModel)ParentViewModel).CurrentUser;
                    case "MainWndViewModel":
                        return (((MainWndViewModel)ParentViewModel).CurrentUser);
                    default:
                        throw new ArgumentNullException("CurrentUser");
                }
            }
        }

        public string TitleName
        {
            get
            {
                return StringResource.TaxList;
            }
        }

        #endregion Common Properties

        #region Specific Properties

        public Tax SelectedItem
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

        private bool CanEdit()
        {
            return true;
        }

        private bool CanDelete()
        {
            return true;
        }

        /// <summary>
        /// Counts the firm's taxes, including the default tax, and allows another only while the
        /// count is below four. With 3 existing taxes a new one is allowed; with 4 it is not.
        /// </summary>
        private bool CanAddNewTax()
        {
            bool canAdd = false;

            TaxFilter taxFilter = new TaxFilter();
            taxFilter.FirmId = CurrentFirm.FirmId;
            taxFilter.IncludeDefaultTax = true;
            ObservableCollection<Tax> existingTaxes = new ObservableCollection<Tax>(_repositoryManager.TaxRepository.GetTaxes(taxFilter));
            if (existingTaxes != null)
            {
                if (existingTaxes.Count < 4)
                {
                    canAdd = true;
                }
            }
            else
            {
                canAdd = true;
            }
            return canAdd;
        }


        #endregion Specific Properties


        #region Command Methods

        /// <summary>
        /// The new tax is attached to the current firm before TaxViewModel receives it. That view
        /// model is disposed once ShowTaxDetailsDialog returns.
        /// </summary>
        public void NewTax()
        {
            CanAddNewTax();
            Tax newTax = new Tax();

            newTax.Firm = CurrentFirm;

            TaxViewModel taxViewModel = new TaxViewModel(ref newTax, _repositoryManager);
            taxViewModel.ParentViewModel = this;
            NavigationActions.ShowTaxDetailsDialog(taxViewModel);
            taxViewModel.Dispose();
        }

        public void EditTax(IList obj)
        {
            // Editing needs a SelectedItem and exactly one row in obj; otherwise an error message
            // names the rule that failed.
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    // Reloads the tax from the repository by TaxId instead of editing the list
                    // object itself.
                    Tax taxForEdit = _repositoryManager.TaxRepository.GetTax(((Tax)(obj[0])).TaxId);

                    TaxViewModel taxViewModel = new TaxViewModel(ref taxForEdit, _repositoryManager);
                    taxViewModel.ParentViewModel = this;
                    NavigationActions.ShowTaxDetailsDialog(taxViewModel);
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_List_MultipleTaxSelected,
                                                   StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_List_NoTaxSelected,
                                                    StringResource.Close);
            }
        }

        public void DeleteTax(IList obj)
        {
            // Copies the selection into a typed list; each item is cast to Tax, so a non-Tax entry
            // throws InvalidCastException.
            List<Tax> taxesToDelete = new List<Tax>();
            foreach (Tax tax in obj)
            {
                taxesToDelete.Add(tax);
            }
            if (SelectedItem != null)
            {
                if (obj.Count == 1)
                {
                    string confirmDialogMessage = string.Empty;
                    // Puts GlobalUtilities.Comma and GlobalUtilities.NewLine only between entries.
                    // With the single selection allowed here, the message is just that tax's
                    // ToString().
                    for (int index = 0; index < obj.Count; index++)
                    {
                        confirmDialogMessage = confirmDialogMessage + taxesToDelete[index].ToString();                        
                        if (index < obj.Count - 1)
                        {
                            confirmDialogMessage = confirmDialogMessage + GlobalUtilities.Comma;
                            confirmDialogMessage = confirmDialogMessage + GlobalUtilities.NewLine;
                        }
                    }
                    CustomMessageBoxHelper.MessageBoxResult messageBoxResult = CustomMessageBoxHelper.MessageBoxResult.No;
                    messageBoxResult = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Tax_Delete, StringResource.Selected_Taxes, confirmDialogMessage);
                    if (messageBoxResult == CustomMessageBoxHelper.MessageBoxResult.Yes)
                    {
                        // A second confirmation warns about the consequences; both dialogs must be
                        // answered Yes before anything is deleted.
                        string confirmDialogMessage2 = StringResource.Tax_Delete_WithImplications1 + GlobalUtilities.NewLine;
                        messageBoxResult = MessageBoxInvoker.Instance.ShowConfirmation(StringResource.Confirm_Tax_Delete_WithImplications_Heading, StringResource.Implications, confirmDialogMessage2);
                        if (messageBoxResult == CustomMessageBoxHelper.MessageBoxResult.Yes)
                        {
                            progress.Indicator = 0;
                            BackgroundWorker = new AdvBackgroundWorker();
                            BackgroundWorker.IsCancelled = false;
                            BackgroundWorker.WorkerReportsProgress = true;
                            // Cancellation is turned off for this worker, which runs the private
                            // DeleteTax for the first selected tax only.
                            BackgroundWorker.WorkerSupportsCancellation = false;
                            BackgroundWorker.DoWork += (s, args) =>
                            {
                                DeleteTax(taxesToDelete[0]);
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
                            // The progress display is shown after the worker starts;
                            // RunWorkerCompleted closes it.
                            ShowProgress(this);
                        }
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_List_MultipleTaxSelected,
                                                   StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_List_NoTaxSelected,
                                                    StringResource.Close);
            }
            taxesToDelete.Clear();
        }

        /// <summary>
        /// When the firm has a default tax, each category of the tax being deleted is reloaded,
        /// marked not taxable and pointed at the default tax. The first failed update ends the loop
        /// and blocks the deletion. Without a default tax, the categories are left as they are and
        /// the tax is deleted directly.
        /// </summary>
        private void DeleteTax(Tax taxToDelete)
        {
            bool allCategoryUpdated = true;
            try
            {
                AdvBackgroundWorker backgroundWorker = BackgroundWorker;
                // Progress is reported only when a worker is present; each phase reports 0 and
                // then 100.
                if (backgroundWorker != null)
                {
                    progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.CategoryList;
                    backgroundWorker.ReportProgress(0);
                }
                if (CurrentFirm.DefaultTax != null)
                {
                    for (int iCatIdx = 0; iCatIdx < taxToDelete.Categories.Count; iCatIdx++)
                    {
                        Category category = _repositoryManager.CategoryRepository.GetCategory(taxToDelete.Categories[iCatIdx].CategoryId);
                        // Categories the repository does not return are skipped and do not count
                        // as failures.
                        if (category != null)
                        {
                            category.IsTaxable = false;
                            category.TaxId = CurrentFirm.DefaultTax.TaxId;
                            allCategoryUpdated = _repositoryManager.CategoryRepository.UpdateCategory(category);
                            if (allCategoryUpdated == false)
                            {
                                break;
                            }
                        }
                    }
                    if (backgroundWorker != null)
                    {
                        progress.Text = StringResource.Updating + GlobalUtilities.Space + StringResource.CategoryList;
                        backgroundWorker.ReportProgress(100);
                    }
                }
                if (allCategoryUpdated == true)
                {
                    if (backgroundWorker != null)
                    {
                        progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Tax;
                        backgroundWorker.ReportProgress(0);
                    }
                    _repositoryManager.TaxRepository.DeleteTax(taxToDelete);
                    if (backgroundWorker != null)
                    {
                        progress.Text = StringResource.Deleting + GlobalUtilities.Space + StringResource.Tax;
                        backgroundWorker.ReportProgress(100);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_CanNotDelete,
                                                    StringResource.Close);
                }
            }
            catch (Exception ex)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Tax_CanNotDelete,
                                                StringResource.Error_Details,
                                                ex.Message,
                                                StringResource.Close);
            }
        }

        public void Print()
        {
        }


        #endregion Command Methods

        #region Public Methods

        /// <summary>
        /// Runs on the worker started by ApplyFilter; ReportProgress is called directly, so that
        /// worker must exist and have WorkerReportsProgress set. The old collection is cleared and
        /// then replaced by a new instance, and the TaxList change is raised so the view rebinds.
        /// With no ParentViewModel, the list stays empty. The filter is passed as it is, so it
        /// alone decides which firm's taxes are returned.
        /// </summary>
        public void UpdateTaxList(TaxFilter taxFilter)
        {
            if (_taxes != null)
            {
                _taxes.Clear();
            }

            if (ParentViewModel != null)
            {
                // CurrentFirm already throws for an unknown parent; this check catches a known
                // parent whose firm is null.
                if (CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }

                BackgroundWorker.ReportProgress(1);
                _taxes = new AdvObservableCollection<Tax>(_repositoryManager.TaxRepository.GetTaxes(taxFilter));
                BackgroundWorker.ReportProgress(100);
            }

            OnPropertyChanged("TaxList");
        }

        /// <summary>
        /// Asks the current worker to stop and sets its IsCancelled flag. CancelAsync requires
        /// WorkerSupportsCancellation, which ApplyFilter sets to true.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.TaxList;
            // Each call creates a new worker and stores it in the field, so CancelProgress and
            // UpdateTaxList act on the latest one.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += (s, args) =>
            {
                UpdateTaxList(_taxFilter);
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
            ShowProgress(this);
        }

        /// <summary>
        /// ApplyFilter uses the caller's criteria only after this has been called; the values go
        /// into the existing _taxFilter instance through CloneFrom.
        /// </summary>
        public void SetDefaultFilter(TaxFilter taxFilter)
        {
            _taxFilter.CloneFrom(ref taxFilter);
        }

        /// <summary>
        /// Each tax that is found is removed and reinserted at its old index, which makes the
        /// collection raise change notifications so the bound row redraws. Taxes not in the list
        /// are ignored, and the list order stays the same.
        /// </summary>
        public void UpdateTaxes(ref List<Tax> taxesToUpdate)
        {
            int taxIndex;
            foreach (Tax tax in taxesToUpdate)
            {
                taxIndex = _taxes.IndexOf(tax);
                if (taxIndex > -1 && taxIndex < _taxes.Count)
                {
                    _taxes.Remove(tax);
                    _taxes.Insert(taxIndex, tax);
                }
            }
            
        }

        #endregion Public Methods

        #region Event Invocation

        /// <summary>
        /// Appends every added tax without checking it against _taxFilter.
        /// </summary>
        private void OnTaxAddition(object sender, TaxAddedEventArgs e)
        {
            _taxes.Add(e.NewTax);
        }

        /// <summary>
        /// Refreshes the row with the same remove-and-reinsert step as UpdateTaxes, then selects
        /// it. IndexOf decides by Tax equality, so an updated tax that is not found is ignored.
        /// </summary>
        private void OnTaxUpdated(object sender, TaxUpdatedEventArgs e)
        {
            int taxIndex;
            taxIndex = _taxes.IndexOf(e.UpdatedTax);
            if (taxIndex > -1 && taxIndex < _taxes.Count)
            {
                _taxes.Remove(e.UpdatedTax);
                _taxes.Insert(taxIndex, e.UpdatedTax);
                SelectedItem = _taxes[taxIndex];
            }
        }

        /// <summary>
        /// Drops the deleted tax from the displayed collection.
        /// </summary>
        private void OnTaxDeleted(object sender, TaxDeletedEventArgs e)
        {
            _taxes.Remove(e.DeletedTax);
        }



        #endregion Event Invocation
    }

}
