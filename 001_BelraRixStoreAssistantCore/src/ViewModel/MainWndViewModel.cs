/*
 * Acts as the main window's view model for a store billing program. It holds the logged-in user,
 * the loaded firm and the bill being edited, and exposes commands that open dialogs, switch firm,
 * financial year or working mode, and save bills. The expected startup order is the constructor,
 * then LogOn, then LoadDefaultFirm, which loads the last used firm and checks the license;
 * LoadFirm, SaveBill and the mode switches then rebuild the bill through ResetBillWorkspace. Many
 * dialog methods share one pattern: build a child view model on the shared repository manager,
 * link it back through ParentViewModel, apply a default filter, show the dialog only if loading
 * was not cancelled, then dispose it. The license counts as valid only when the license file in
 * the installation folder names this machine's processor id, read through WMI.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using License = BelraRix.StoreAssistant.Core.Model.License;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class MainWndViewModel : WorkspaceViewModel
    {
        #region Fields

        /// <summary>
        /// Shared with every child view model this class creates, so all reads and writes of firms,
        /// users, bills and financial years go through this single repository manager.
        /// </summary>
        private RepositoryManager _repositoryManager;

        /// <summary>
        /// Null until LoadFirm finds a firm, and set back to null by
        /// HandleCurrentFirmDeletionEvent. The dialog and report methods read
        /// CurrentFirm.CurrentFYInfo without a null check, so they expect a firm with a current
        /// financial year to be loaded.
        /// </summary>
        private Firm _currentFirm;

        /// <summary>
        /// Assigned only by LogOn. Admin checks and the working-mode properties read it, so LogOn
        /// has to succeed before most commands run.
        /// </summary>
        private User _currentUser;

	 	/// <summary>
	 	/// Holds the number fetched from the bill repository for the next bill. InvalidNumber means
	 	/// no number is available, and ResetBillWorkspace then gives the bill number 0 instead.
	 	/// </summary>
	 	private long _nextBillNumber = GlobalUtilities.InvalidNumber;
		/// <summary>
		/// The bill object handed to CurrentBillViewModel. ResetBillWorkspace replaces it with a
		/// new object each time, and SaveBill and SaveAndPrintBill read its BillDate after a save.
		/// </summary>
		private Bill _currentBill;
 		private BillViewModel _currentBillViewModel;

		/// <summary>
		/// Tracks whether billing is active. Change it only through IsBilling so that the button
		/// caption stays in step.
		/// </summary>
		private bool _isBilling = false;
 		private string _startStopBillingText = String.Empty;
		/// <summary>
		/// Each RelayCommand field stays null until its ICommand property is first read. The getter
		/// then creates it once and returns the same instance on every later read.
		/// </summary>
		private RelayCommand _changeFirmCommand;

        private RelayCommand _manageFirmCommand;

        private RelayCommand _exitCommand;

        private RelayCommand _showFYInfosCommand;

        private RelayCommand _showStaffsCommand;

        private RelayCommand _showVendorsCommand;

        private RelayCommand _showCategoriesCommand;

        private RelayCommand _showItemsCommand;

        private RelayCommand _showBillsCommand;

		private RelayCommand _saveBillCommand;

        private RelayCommand _resetBillCommand;

        private RelayCommand _startStopBillingCommand;

        private RelayCommand _saveAndPrintBillCommand;

        private RelayCommand _showMonthWiseSalesCommand;

        private RelayCommand _showDayWiseSalesCommand;

        private RelayCommand _showStaffWiseIncentiveCommand;

        private RelayCommand _showMonthWiseIncentiveCommand;

        private RelayCommand _showPurchasesCommand;

        private RelayCommand _showProfitLossCommand;

        private RelayCommand _showStockAlertsCommand;

        private RelayCommand _switchToNormalModeCommand;
        private RelayCommand _switchToAdvanceModeCommand;

        private RelayCommand _showOptionsCommand;

        private RelayCommand _showTaxesCommand;

        private RelayCommand _showTaxCalculationsCommand;

        private RelayCommand _installLicenseCommand;
        private RelayCommand _getReadyToAcceptItemCodesThroughBarcodeCommand;

        private RelayCommand _showAboutCommand;

        private RelayCommand _showSearchableObjectInformationOnItemCommand;

        private RelayCommand _showUserGuideCommand;

        private RelayCommand _showChangePasswordCommand;

        #endregion

        #region Construction

        /// <summary>
        /// The repository manager is passed by ref but only the reference is kept. An empty bill
        /// with default discount and extra charge is built here so the bill view has something to
        /// bind to before a firm is loaded. The bill's financial year and number stay unset until
        /// ResetBillWorkspace runs after LoadFirm.
        /// </summary>
        public MainWndViewModel(ref RepositoryManager repositoryManager)
        {
            this._repositoryManager = repositoryManager;
            
            base.DisplayName = StringResource.ApplicationName;
            _currentBill = new Bill();

            Discount discount = new Discount();
            discount.SetDefaultValues();
            _currentBill.Discount = discount;

			ExtraCharge extraCharge = new ExtraCharge();
            extraCharge.SetDefaultValues();
            _currentBill.ExtraCharge = extraCharge;

			// The bill is passed by ref, so the bill view model starts out working on the same
			// object as _currentBill. ParentViewModel gives it a route back to this object.
			CurrentBillViewModel = new BillViewModel(ref _currentBill,_repositoryManager);
			CurrentBillViewModel.ParentViewModel = this;
			
            // Set through the property rather than the field so that StartStopBillingText is also
            // set, here to the stop-billing caption.
            IsBilling = true;
			
        }
        /// <summary>
        /// Leaves the repository manager, the bill and the bill view model unset. Only the other
        /// constructor prepares an instance that the methods below can work with.
        /// </summary>
        public MainWndViewModel()
        {
        }
        #endregion
 
        #region ICommand
        /// <summary>
        /// The command parameter is passed to ChangeFirm unchanged. ChangeFirm acts only when that
        /// parameter is a boxed Int64 firm id.
        /// </summary>
        public ICommand ChangeFirmCommand
        {
            get
            {
                if (_changeFirmCommand == null)
                    _changeFirmCommand =
                       new RelayCommand(param => this.ChangeFirm(param));
                return _changeFirmCommand;
            }
        }
        
        /// <summary>
        /// Runs ManageFirms, which can shut the application down when no firm is left loaded
        /// afterwards.
        /// </summary>
        public ICommand ManageFirmCommand
        {
            get
            {
                if (_manageFirmCommand == null)
                    _manageFirmCommand =
                       new RelayCommand(param => this.ManageFirms());
                return _manageFirmCommand;
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                    _exitCommand =
                       new RelayCommand(param => this.Exit());
                return _exitCommand;
            }
        }
        
        public ICommand ShowFYInfosCommand
        {
            get
            {
                if (_showFYInfosCommand == null)
                    _showFYInfosCommand =
                        new RelayCommand(param => this.ShowFYInfos());
                return _showFYInfosCommand;
            }
        }
        
        public ICommand ShowStaffsCommand
        {
            get
            {
                if (_showStaffsCommand == null)
                    _showStaffsCommand =
                        new RelayCommand(param => this.ShowStaffs());
                return _showStaffsCommand;
            }
        }

        public ICommand ShowVendorsCommand
        {
            get
            {
                if (_showVendorsCommand == null)
                    _showVendorsCommand =
                        new RelayCommand(param => this.ShowVendors());
                return _showVendorsCommand;
            }
        }

        public ICommand ShowCategoriesCommand
        {
            get
            {
                if (_showCategoriesCommand == null)
                    _showCategoriesCommand =
                        new RelayCommand(param => this.ShowCategories());
                return _showCategoriesCommand;
            }
        }

        public ICommand ShowItemsCommand
        {
            get
            {
                if (_showItemsCommand == null)
                    _showItemsCommand =
                        new RelayCommand(param => this.ShowItems());
                return _showItemsCommand;
            }
        }

        public ICommand ShowBillsCommand
        {
            get
            {
                if (_showBillsCommand == null)
                    _showBillsCommand =
                        new RelayCommand(param => this.ShowBills());
                return _showBillsCommand;
            }
        }

        public ICommand ShowAboutCommand
        {
            get
            {
                if (_showAboutCommand == null)
                    _showAboutCommand =
                        new RelayCommand(param => this.ShowAbout());
                return _showAboutCommand;
            }
        }

        public ICommand ShowMonthWiseSalesCommand
        {
            get
            {
                if (_showMonthWiseSalesCommand == null)
                    _showMonthWiseSalesCommand =
                        new RelayCommand(param => this.ShowMonthWiseSales());
                return _showMonthWiseSalesCommand;
            }
        }

        public ICommand SwitchToNormalModeCommand
        {
            get
            {
                if (_switchToNormalModeCommand == null)
                    _switchToNormalModeCommand =
                        new RelayCommand(param => this.SwitchToNormalMode());
                return _switchToNormalModeCommand;
            }
        }

        public ICommand SwitchToAdvanceModeCommand
        {
            get
            {
                if (_switchToAdvanceModeCommand == null)
                    _switchToAdvanceModeCommand =
                        new RelayCommand(param => this.SwitchToAdvanceMode());
                return _switchToAdvanceModeCommand;
            }
        }
        public ICommand ShowStaffWiseIncentivesCommand
        {
            get
            {
                if (_showStaffWiseIncentiveCommand == null)
                    _showStaffWiseIncentiveCommand =
                        new RelayCommand(param => this.ShowStaffWiseIncentive());
                return _showStaffWiseIncentiveCommand;
            }
        }

        public ICommand ShowMonthWiseIncentivesCommand
        {
            get
            {
                if (_showMonthWiseIncentiveCommand == null)
                    _showMonthWiseIncentiveCommand =
                        new RelayCommand(param => this.ShowMonthWiseIncentive());
                return _showMonthWiseIncentiveCommand;
            }
        }

		 public ICommand ShowDayWiseSalesCommand
        {
            get
            {
                if (_showDayWiseSalesCommand == null)
                    _showDayWiseSalesCommand =
                        new RelayCommand(param => this.ShowDayWiseSales());
                return _showDayWiseSalesCommand;
            }
        }
            
        public ICommand ShowTaxesCommand
        {
            get
            {
                if (_showTaxesCommand == null)
                    _showTaxesCommand =
                        new RelayCommand(param => this.ShowTaxes());
                return _showTaxesCommand;
            }
        }

        public ICommand ShowTaxCalculationsCommand
        {
            get
            {
                if (_showTaxCalculationsCommand == null)
                    _showTaxCalculationsCommand =
                        new RelayCommand(param => this.ShowTaxCalculations());
                return _showTaxCalculationsCommand;
            }
        }

        public ICommand ShowPurchasesCommand
        {
            get
            {
                if (_showPurchasesCommand == null)
                    _showPurchasesCommand =
                        new RelayCommand(param => this.ShowPurchases());
                return _showPurchasesCommand;
            }
        }

        public ICommand ShowProfitLossCommand
        {
            get
            {
                if (_showProfitLossCommand == null)
                    _showProfitLossCommand =
                        new RelayCommand(param => this.ShowProfitLoss());
                return _showProfitLossCommand;
            }
        }

        public ICommand ShowStockAlertsCommand
        {
            get
            {
                if (_showStockAlertsCommand == null)
                    _showStockAlertsCommand =
                        new RelayCommand(param => this.ShowStockAlerts());
                return _showStockAlertsCommand;
            }
        }

        /// <summary>
        /// Runs SaveAndPrintBill, which prints only after the bill has saved.
        /// </summary>
        public ICommand SaveAndPrintBillCommand
        {
            get
            {
                if (_saveAndPrintBillCommand == null)
                    _saveAndPrintBillCommand =
                        new RelayCommand(param => this.SaveAndPrintBill());
                return _saveAndPrintBillCommand;
            }
        }

        /// <summary>
        /// Returns an empty string when no firm or no current financial year is loaded. Otherwise
        /// it formats the year's DateInUse with the day-month-year extension. LoadFirm and
        /// ResetBillWorkspace raise its change notification after they move that date.
        /// </summary>
        public string DateInUseText
        {
            get
            {
                string dateInUse = String.Empty;

                if (this.CurrentFirm != null && this.CurrentFirm.CurrentFYInfo != null)
                {
                    dateInUse = this.CurrentFirm.CurrentFYInfo.DateInUse.ToStringInDDMMYYYYFormat();
                }

                return dateInUse;
            }
        }

        public ICommand ResetBillCommand
        {
            get
            {
                if (_resetBillCommand == null)
                    _resetBillCommand =
                        new RelayCommand(param => this.ResetBill());
                return _resetBillCommand;
            }
        }

        /// <summary>
        /// Runs StartStopBilling, which also discards the bill in progress by resetting the
        /// workspace.
        /// </summary>
        public ICommand StartStopBillingCommand
        {
            get
            {
                if (_startStopBillingCommand == null)
                    _startStopBillingCommand =
                        new RelayCommand(param => this.StartStopBilling());
                return _startStopBillingCommand;
            }
        }

        public ICommand SaveBillCommand
        {
            get
            {
                if (_saveBillCommand == null)
                {
                    _saveBillCommand =
                        new RelayCommand(param => this.SaveBill());
                }
                return _saveBillCommand;
            }
        }

        public ICommand ShowOptionsCommand
        {
            get
            {
                if (_showOptionsCommand == null)
                    _showOptionsCommand =
                        new RelayCommand(param => this.ShowOptions());
                return _showOptionsCommand;
            }
        }

        public ICommand InstallLicenseCommand
        {
            get
            {
                if (_installLicenseCommand == null)
                    _installLicenseCommand =
                        new RelayCommand(param => this.InstallLicense());
                return _installLicenseCommand;
            }
        }

        public ICommand ShowSearchableObjectInformationOnItemCommand
        {
            get
            {
                if (_showSearchableObjectInformationOnItemCommand == null)
                    _showSearchableObjectInformationOnItemCommand =
                        new RelayCommand(param => this.ShowSearchableObjectInformationOnItem());
                return _showSearchableObjectInformationOnItemCommand;
            }
        }

        public ICommand ShowUserGuideCommand
        {
            get
            {
                if (_showUserGuideCommand == null)
                    _showUserGuideCommand =
                        new RelayCommand(param => this.ShowUserGuide());
                return _showUserGuideCommand;
            }
        }

        public ICommand ShowChangePasswordCommand
        {
            get
            {
                if (_showChangePasswordCommand == null)
                    _showChangePasswordCommand =
                        new RelayCommand(param => this.ShowChangePassword());
                return _showChangePasswordCommand;
            }
        }
        /// <summary>
        /// Runs a method that only sets a flag on the bill view model. That view model decides how
        /// the flag is used.
        /// </summary>
        public ICommand GetReadyToAcceptItemCodesThroughBarcodeCommand
        {
            get
            {
                if (_getReadyToAcceptItemCodesThroughBarcodeCommand == null)
                    _getReadyToAcceptItemCodesThroughBarcodeCommand =
                        new RelayCommand(param => this.GetReadyToAcceptItemCodesThroughBarcode());
                return _getReadyToAcceptItemCodesThroughBarcodeCommand;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter is private, so only this class can change the user. Its last step stores the
        /// given value as is, and assigning null leaves CurrentUser null.
        /// </summary>
        public User CurrentUser
        {
            get 
            {
                return _currentUser;
            }
            private set
            {
                if (_currentUser == null)
                {
                    _currentUser = new User();
                }
                _currentUser = value;
            }
        }

        /// <summary>
        /// True only when a firm object is present and its FirmId is above zero. A firm with an id
        /// of 0 or less counts as not loaded, and ManageFirms shuts the application down in that
        /// case.
        /// </summary>
        public Boolean IsFirmLoaded
        {
            get
            {
                if (this.CurrentFirm != null)
                {
                    if (this.CurrentFirm.FirmId > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Like CurrentUser, the setter ends by storing the given value, so LoadFirm and
        /// UpdateCurrentFirm replace the firm object rather than change it in place.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                return _currentFirm;
            }
            private set
            {
                if (_currentFirm == null)
                {
                    _currentFirm = new Firm();
                }
                _currentFirm = value;
            }
        }
        
        /// <summary>
        /// Raises a change notification on every assignment, so views bound to the bill area rebind
        /// when the constructor sets it.
        /// </summary>
        public BillViewModel CurrentBillViewModel
        {
            get
            {
                return _currentBillViewModel;
            }
            set
            {
                _currentBillViewModel = value;
                base.OnPropertyChanged("CurrentBillViewModel");
            }
        }

        /// <summary>
        /// Joins ApplicationName, Space and ApplicationVersion. With a named firm it adds Space,
        /// Hyphan, Space and FirmName, and with a current financial year it adds Space,
        /// OpeningRoundBrace, Space, the year's ToString, two Space values and ClosingRoundBrace. A
        /// firm whose FirmName is null adds nothing beyond name and version. A null firm adds the
        /// no-firm error text instead.
        /// </summary>
        public String TitleName
        {
            get
            {
                String titleName = "";
                titleName = titleName + StringResource.ApplicationName + GlobalUtilities.Space;
                titleName = titleName + StringResource.ApplicationVersion;
                if (this.CurrentFirm != null)
                {
                    if (this.CurrentFirm.FirmName != null)
                    {
                        titleName = titleName + GlobalUtilities.Space + GlobalUtilities.Hyphan + GlobalUtilities.Space;
                        titleName = titleName + this.CurrentFirm.FirmName;
                        if (this.CurrentFirm.CurrentFYInfo != null)
                        {
                            titleName = titleName + GlobalUtilities.Space + GlobalUtilities.OpeningRoundBrace;
                            titleName = titleName + GlobalUtilities.Space;
                            titleName = titleName + this.CurrentFirm.CurrentFYInfo.ToString();
                            titleName = titleName + GlobalUtilities.Space;
                            titleName = titleName + GlobalUtilities.Space + GlobalUtilities.ClosingRoundBrace;
                        }
                    }
                }
                else
                {
                    titleName = titleName + GlobalUtilities.Space + GlobalUtilities.Hyphan + GlobalUtilities.Space;
                    titleName = titleName + StringResource.Error_MainWndViewModel_NoFirmLoaded;
                }
                return titleName;
            }
        }

        public Boolean IsWorkingModeNormal
        {
            get
            {
                if (this.CurrentUser != null)
                {
                    // Compares the saved working mode with the Normal resource string.
                    // LastUsedWorkingMode must not be null here, because Equals is called on it.
                    if (this.CurrentUser.LastUsedWorkingMode.Equals(StringResource.WorkingModeNormal))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public Boolean IsWorkingModeAdvance
        {
            get
            {
                if (this.CurrentUser != null)
                {
                    // Mirrors IsWorkingModeNormal for the Advance string. Both properties are
                    // false when there is no user or the saved mode matches neither string.
                    if (this.CurrentUser.LastUsedWorkingMode.Equals(StringResource.WorkingModeAdvance))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
		
		/// <summary>
		/// The caption shows the opposite action. While billing it holds StopBillingText, and while
		/// stopped it holds StartBillingText, so the button always offers the next toggle.
		/// </summary>
		public bool IsBilling
        {
            get
            {
                return _isBilling;
            }
            set
            {
                _isBilling = value;
                if (value)
                {
                    this.StartStopBillingText = StringResource.StopBillingText;
                }
                else
                {
                    this.StartStopBillingText = StringResource.StartBillingText;
                }
                base.OnPropertyChanged("IsBilling");
            }
        }

		public string StartStopBillingText
        {
            get
            {
                return _startStopBillingText;
            }
            set
            {
                _startStopBillingText = value;
                base.OnPropertyChanged("StartStopBillingText");
            }
        }




        #endregion

        #region Methods

        /// <summary>
        /// Asks the base background worker to cancel and also sets its IsCancelled flag. Code that
        /// checks IsCancelled straight after ApplyFilter sees the cancellation at once.
        /// </summary>
        public override void CancelProgress()
        {
            this.BackgroundWorker.CancelAsync();
            this.BackgroundWorker.IsCancelled = true;
        }

        /// <summary>
        /// Builds the credentials object on the shared repository manager and shows the log-in
        /// dialog. ValidLogOn and LoggedUser are read right after ShowLogInDialog returns, so the
        /// dialog must have closed by then. On a failed log-on, CurrentUser is left as it was and
        /// false is returned.
        /// </summary>
        public Boolean LogOn()
        {
            Boolean validLogOn = false;

            LogOnCredentials logOnCredentials = new LogOnCredentials(_repositoryManager);            
            LogOnCredentialsViewModel logOnCredentialsViewModel = new LogOnCredentialsViewModel(logOnCredentials);

            NavigationActions.ShowLogInDialog(logOnCredentialsViewModel);

            if (logOnCredentialsViewModel.ValidLogOn)
            {
                this.CurrentUser = logOnCredentialsViewModel.LoggedUser;

                // Normal mode turns the ExcludeHidden setting on. Any other saved mode turns it
                // off, which keeps the setting in line with SwitchToNormalMode and
                // SwitchToAdvanceMode.
                if (this.CurrentUser.LastUsedWorkingMode == StringResource.WorkingModeNormal)
                {
                    Properties.Settings.Default.ExcludeHidden = true;
                }
                else
                {
                    Properties.Settings.Default.ExcludeHidden = false;
                }
                
                validLogOn = true;
                // Both working-mode properties are derived from CurrentUser, so their
                // notifications are raised along with CurrentUser's to refresh menus bound to
                // them.
                base.OnPropertyChanged("CurrentUser");
                base.OnPropertyChanged("IsWorkingModeNormal");
                base.OnPropertyChanged("IsWorkingModeAdvance");
            }

            return validLogOn;
        }

        /// <summary>
        /// Must be called after a successful LogOn, or it throws. The license is checked only when
        /// the last used firm loads. A missing firm id or a failed load shows an error and opens
        /// firm management, which shuts down if no firm ends up loaded.
        /// </summary>
        public void LoadDefaultFirm()
        {
            if (CurrentUser == null)
            {
                throw new ArgumentNullException("User");
            }

            if (this.CurrentUser.LastUsedFirmId != null)
            {
                Boolean isValidFirm = LoadFirm(CurrentUser.LastUsedFirmId.Value);

                if (isValidFirm == true)
                {
                    this.CheckLicense();
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_NoDefaultFirm, StringResource.Close);
                    ManageFirms();
                }

                // Raised after either outcome of LoadFirm so that bindings re-read IsFirmLoaded,
                // whether or not ManageFirms changed the firm.
                base.OnPropertyChanged("IsFirmLoaded");
            }
            else
            {
                base.OnPropertyChanged("IsFirmLoaded");
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_NoDefaultFirm, StringResource.Close);
                
                ManageFirms();	    
            }
        }

        /// <summary>
        /// Shows the demo warning whenever no license file matching this machine is found. That
        /// warning shuts the application down once the evaluation days are used up.
        /// </summary>
        public void CheckLicense()
        {
            if (IsGenuine() != true)
            {
                ShowDemoWarning();
 
            }
        }

        /// <summary>
        /// Returns true only when the firm exists and the user's last-used firm id was saved. A
        /// found firm still becomes current even when the user update fails. Title and date
        /// notifications are raised even when the firm id is unknown. The firm's CurrentFYInfo must
        /// not be null, because it is read here without a check.
        /// </summary>
        public Boolean LoadFirm(Int64 firmId)
        {
            Boolean isValidFirm = false;
            Firm firm = _repositoryManager.FirmRepository.GetFirm(firmId);

            if (firm != null)
            {
                CurrentFirm = firm;
                CurrentUser.LastUsedFirmId = CurrentFirm.FirmId;
                Boolean UpdateResult = _repositoryManager.UserRepository.UpdateUser(this.CurrentUser);
                if (UpdateResult == true)
                {
                    isValidFirm = true;
                }
                // Only when today falls inside the firm's current financial year is the date in
                // use moved to today, with the time cleared, and saved. Outside that year the
                // stored DateInUse is kept, and the stock alert check is skipped.
                if (CurrentFirm.CurrentFYInfo.Contains(DateTime.Now))
                {
                    CurrentFirm.CurrentFYInfo.DateInUse = DateTime.Now.NullifyTimeComponant();
                    _repositoryManager.FYInfoRepository.UpdateFYInfo(CurrentFirm.CurrentFYInfo);
                    CurrentBillViewModel.Bill.BillDate = CurrentFirm.CurrentFYInfo.DateInUse;
                    if (CanShowLowStockAlerts() == true)
                    {
                        this.ShowStockAlerts();
                    }
                }
                // Runs for every found firm, so the bill number and financial year of the bill in
                // progress always come from the newly loaded firm.
                ResetBillWorkspace();
            }

            base.OnPropertyChanged("TitleName");
            base.OnPropertyChanged("DateInUseText");
            return isValidFirm;
        }

        /// <summary>
        /// Throws when no firm is loaded. An unknown financial-year id returns false and changes
        /// nothing.
        /// </summary>
        public Boolean LoadFYInfo(Int64 fYInfoId)
        {
            if (CurrentFirm == null)
            {
                throw new ArgumentNullException("CurrentFirm");
            }

            Boolean isFYInfoLoaded = false;
            FYInfo fYInfo = _repositoryManager.FYInfoRepository.GetFYInfo(fYInfoId);
            if (fYInfo != null)
            {
                FYInfoFilter fYInfoFilter = new FYInfoFilter();
                fYInfoFilter.FirmId = CurrentFirm.FirmId;
                IList<FYInfo> fYInfos = _repositoryManager.FYInfoRepository.GetFYInfos(fYInfoFilter);
                // Clears IsDefault on every financial year of the current firm before marking the
                // chosen one. Because the chosen year is also in this list, reversing the order
                // would leave it cleared.
                foreach (FYInfo fYInfoL in fYInfos)
                {
                    fYInfoL.IsDefault = false;
                    _repositoryManager.FYInfoRepository.UpdateFYInfo(fYInfoL);
                }

                fYInfo.IsDefault = true;
                _repositoryManager.FYInfoRepository.UpdateFYInfo(fYInfo);
                // The firm is fetched again so that CurrentFYInfo and the title are re-read from
                // the repository after the default changed. ResetBill then rebuilds the bill for
                // that year.
                UpdateCurrentFirm();
                ResetBill();
                isFYInfoLoaded = true;
                base.OnPropertyChanged("TitleName");
            }
            return isFYInfoLoaded;

        }

        public IList<Int64> GetAllFirmIds()
        {
            return _repositoryManager.FirmRepository.GetAllFirmIds();
        }

        /// <summary>
        /// Requires administrative rights. The firm list is loaded before the dialog, and the
        /// dialog is shown only if that load was not cancelled.
        /// </summary>
        public void ManageFirms()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            FirmListViewModel firmListViewModel = new FirmListViewModel(_repositoryManager);
            firmListViewModel.ParentViewModel = this;
            FirmFilter firmFilter = new FirmFilter();            
            firmListViewModel.SetDefaultFilter(firmFilter);
            firmListViewModel.ApplyFilter();
            if (firmListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowFirmListDialog(firmListViewModel);
            }

            // The firm dialog can leave no firm loaded, for example after the current one is
            // deleted. The application cannot run without a firm, so it shuts down.
            if (IsFirmLoaded == false)
            {
                CoreController.Instance.PerformShutdown();
            }

            // The current firm is fetched again by id. If it no longer exists in the repository,
            // it was removed during the dialog, so the user is told and the application shuts
            // down.
            if (this.CurrentFirm != null)
            {
                Firm firmLoadedFineInFIrmListViewModel = _repositoryManager.FirmRepository.GetFirm(this.CurrentFirm.FirmId);
                if (firmLoadedFineInFIrmListViewModel == null)
                {
                    NavigationActions.ShowInformation(StringResource.ShutdownWarningOnDeletionOfDefaultFirm, StringResource.Close);
                    CoreController.Instance.PerformShutdown();
                }
            }
            firmListViewModel.Dispose();
        }

        /// <summary>
        /// A null parameter throws ArgumentNullException. A parameter that is not an Int64 becomes
        /// null through the as cast, and nothing happens. Example: with firm 5 loaded, passing 5
        /// does nothing, while passing 7 calls LoadFirm(7) and shows an error if it returns false.
        /// </summary>
        public void ChangeFirm(object firmId)
        {
            if (firmId == null)
            {
                throw new ArgumentNullException("firmId");
            }
            Int64? verifiedFirmId = firmId as Int64?;
            Boolean loadTheFirm = true;
            if (verifiedFirmId != null)
            {
                if (CurrentFirm != null)
                {
					Int64? currentFirmId = verifiedFirmId;

					// Compares the requested id with the loaded firm's id and skips the reload
					// when they match, so selecting the firm already open does not reset the bill
					// in progress.
					if (currentFirmId == this.CurrentFirm.FirmId && currentFirmId != null)
                    {
                        loadTheFirm = false;
                    }
                }
                if (loadTheFirm == true)
                {
					Boolean RetVal = false;
                    RetVal = LoadFirm(verifiedFirmId.Value);
                    if (RetVal == false)
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_Firm_Loading_Failed, StringResource.Close);
                    }
                }
            }
        }

        public void Exit()
        {
            CoreController.Instance.PerformShutdown();

        }

        public string GetFirmName(Int64 firmId)
        {
            return _repositoryManager.FirmRepository.GetFirmName(firmId);
        }

        /// <summary>
        /// Needs no administrative rights and uses no filter. The list is filled by
        /// UpdateFYInfoList before the dialog opens.
        /// </summary>
        public void ShowFYInfos()
        {
            FYInfoListViewModel fYInfoListViewModel = new FYInfoListViewModel(_repositoryManager);
            fYInfoListViewModel.ParentViewModel = this;
            fYInfoListViewModel.UpdateFYInfoList();
            NavigationActions.ShowFYInfoListDialog(fYInfoListViewModel);
            fYInfoListViewModel.Dispose();
        }

        /// <summary>
        /// Fills the default bill filter with the current financial year and a one-day range.
        /// Example: with DateInUse on 15 March, both the from and to dates are 15 March, so only
        /// that day's bills are listed at first.
        /// </summary>
        public void ShowBills()
        {
            BillListViewModel billListViewModel = new BillListViewModel(_repositoryManager);
            billListViewModel.ParentViewModel = this;
            BillFilter billFilter = new BillFilter();
			billFilter.FYInfo  = CurrentFirm.CurrentFYInfo; 
			billFilter.FromBillDate = CurrentFirm.CurrentFYInfo.DateInUse;
			billFilter.ToBillDate  = CurrentFirm.CurrentFYInfo.DateInUse; 
            billListViewModel.SetDefaultFilter(billFilter);

            billListViewModel.ApplyFilter();
            if (billListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowBillListDialog(billListViewModel);
            }
            billListViewModel.Dispose();


        }

		/// <summary>
		/// Uses the same one-day range on DateInUse as ShowBills, so the daily sales view starts on
		/// the date in use.
		/// </summary>
		public void ShowDayWiseSales()
        {
            DayWiseSalesViewModel dayWiseSalesViewModel = new DayWiseSalesViewModel(_repositoryManager);
            dayWiseSalesViewModel.ParentViewModel = this;
            DayWiseSalesFilter dayWiseSalesFilter = new DayWiseSalesFilter();
			dayWiseSalesFilter.FYInfo  = CurrentFirm.CurrentFYInfo; 
			dayWiseSalesFilter.FromDayWiseSalesDate = CurrentFirm.CurrentFYInfo.DateInUse;
			dayWiseSalesFilter.ToDayWiseSalesDate  = CurrentFirm.CurrentFYInfo.DateInUse; 
            dayWiseSalesViewModel.SetDefaultFilter(dayWiseSalesFilter);

            dayWiseSalesViewModel.ApplyFilter();
           
            if (dayWiseSalesViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowDayWiseSalesDialog(dayWiseSalesViewModel);
            }
            dayWiseSalesViewModel.Dispose();
        }
        
		/// <summary>
		/// Requires administrative rights. Only the financial year is set on the filter, and no
		/// date range, so the whole year is covered.
		/// </summary>
		public void ShowMonthWiseSales()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
			
			MonthWiseSalesViewModel monthWiseSalesViewModel = new MonthWiseSalesViewModel(_repositoryManager);
            monthWiseSalesViewModel.ParentViewModel = this;
            MonthWiseSalesFilter monthWiseSalesFilter = new MonthWiseSalesFilter();
			monthWiseSalesFilter.FYInfo  = CurrentFirm.CurrentFYInfo; 
            
			monthWiseSalesViewModel.SetDefaultFilter(monthWiseSalesFilter);
            monthWiseSalesViewModel.ApplyFilter();			
            if (monthWiseSalesViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowMonthWiseSalesDialog(monthWiseSalesViewModel);
            }
            monthWiseSalesViewModel.Dispose();
        }

        /// <summary>
        /// Like ShowMonthWiseSales, this is limited to administrators and filtered only by the
        /// current financial year.
        /// </summary>
        public void ShowMonthWiseIncentive()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }

            MonthWiseIncentiveViewModel monthWiseIncentiveViewModel = new MonthWiseIncentiveViewModel(_repositoryManager);
            monthWiseIncentiveViewModel.ParentViewModel = this;
            MonthWiseIncentiveFilter monthWiseIncentiveFilter = new MonthWiseIncentiveFilter();
            monthWiseIncentiveFilter.FYInfo = CurrentFirm.CurrentFYInfo;

            monthWiseIncentiveViewModel.SetDefaultFilter(monthWiseIncentiveFilter);
            monthWiseIncentiveViewModel.ApplyFilter();
            if (monthWiseIncentiveViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowMonthWiseIncentiveDialog(monthWiseIncentiveViewModel);
            }
            monthWiseIncentiveViewModel.Dispose();
        }

		/// <summary>
		/// Requires administrative rights. The range is the whole month of the date in use.
		/// </summary>
		public void ShowStaffWiseIncentive()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }

            StaffWiseIncentiveViewModel StaffWiseIncentiveViewModel = new StaffWiseIncentiveViewModel(_repositoryManager);
            StaffWiseIncentiveViewModel.ParentViewModel = this;
			StaffWiseIncentiveFilter staffWiseIncentiveFilter = new StaffWiseIncentiveFilter();
			
			
			staffWiseIncentiveFilter.FYInfo  = CurrentFirm.CurrentFYInfo; 
            // GetFirstDayOfMonth and GetLastDayOfMonth bound the month of DateInUse. Example:
            // DateInUse on 15 March gives 1 March to 31 March.
            staffWiseIncentiveFilter.FromStaffWiseIncentiveDate = CurrentFirm.CurrentFYInfo.DateInUse.GetFirstDayOfMonth();
			staffWiseIncentiveFilter.ToStaffWiseIncentiveDate  = CurrentFirm.CurrentFYInfo.DateInUse.GetLastDayOfMonth(); 
            

            StaffWiseIncentiveViewModel.SetDefaultFilter(staffWiseIncentiveFilter);
            StaffWiseIncentiveViewModel.ApplyFilter();
            if (StaffWiseIncentiveViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowStaffWiseIncentiveDialog(StaffWiseIncentiveViewModel);
            }
            StaffWiseIncentiveViewModel.Dispose();
        }
		
		/// <summary>
		/// Requires administrative rights. Staff are filtered only by the current firm's id.
		/// </summary>
		public void ShowStaffs()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }

            StaffListViewModel staffListViewModel = new StaffListViewModel(_repositoryManager);
            staffListViewModel.ParentViewModel = this;
            StaffFilter staffFilter = new StaffFilter();
            staffFilter.FirmId = CurrentFirm.FirmId;
            staffListViewModel.SetDefaultFilter(staffFilter);
            staffListViewModel.ApplyFilter();
            if (staffListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowStaffListDialog(staffListViewModel);
            }
            staffListViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. The filter is limited to the current firm's vendors.
        /// </summary>
        public void ShowVendors()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            VendorListViewModel vendorListViewModel = new VendorListViewModel(_repositoryManager);
            vendorListViewModel.ParentViewModel = this;
            VendorFilter vendorFilter = new VendorFilter();            
            vendorFilter.FirmId = CurrentFirm.FirmId;
            // Leaves the default vendor out of the default list.
            vendorFilter.IncludeDefaultVendor = false;            
            vendorListViewModel.SetDefaultFilter(vendorFilter);
            vendorListViewModel.ApplyFilter();
            if (vendorListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowVendorListDialog(vendorListViewModel);
            }
            vendorListViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. Like ShowFYInfos, it fills the list directly instead of
        /// applying a filter.
        /// </summary>
        public void ShowCategories()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            CategoryListViewModel categoryListViewModel = new CategoryListViewModel(_repositoryManager);
            categoryListViewModel.ParentViewModel = this;
            categoryListViewModel.UpdateCategoryList();
            NavigationActions.ShowCategoryListDialog(categoryListViewModel);
            categoryListViewModel.Dispose();
        }

        /// <summary>
        /// Open to all users, with no rights check. Items are filtered by the current firm's id.
        /// </summary>
        public void ShowItems()
        {
            ItemListViewModel itemListViewModel = new ItemListViewModel(_repositoryManager);
            itemListViewModel.ParentViewModel = this;
            ItemFilter itemFilter = new ItemFilter();            
            itemFilter.FirmId = CurrentFirm.FirmId;
            itemListViewModel.SetDefaultFilter(itemFilter);
            itemListViewModel.ApplyFilter();
            if (itemListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowItemListDialog(itemListViewModel);
            }
            itemListViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. The range is the current financial year and the month of
        /// DateInUse.
        /// </summary>
        public void ShowPurchases()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            PurchaseViewModel purchaseViewModel = new PurchaseViewModel(_repositoryManager);
            purchaseViewModel.ParentViewModel = this;
            PurchaseFilter purchaseFilter = new PurchaseFilter();
            purchaseFilter.FYInfo = CurrentFirm.CurrentFYInfo; 
			// Same month range as the staff incentive view. Example: DateInUse on 10 June gives 1
			// June to 30 June.
			purchaseFilter.FromPurchaseDate = CurrentFirm.CurrentFYInfo.DateInUse.GetFirstDayOfMonth();
			purchaseFilter.ToPurchaseDate  = CurrentFirm.CurrentFYInfo.DateInUse.GetLastDayOfMonth(); 
            purchaseViewModel.SetDefaultFilter(purchaseFilter);
            purchaseViewModel.ApplyFilter();
            if (purchaseViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowPurchasesDialog(purchaseViewModel);
            }
            purchaseViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. Tax calculations start on the month of the date in use
        /// within the current financial year.
        /// </summary>
        public void ShowTaxCalculations()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            TaxCalculationViewModel taxCalculationViewModel = new TaxCalculationViewModel(_repositoryManager);
            taxCalculationViewModel.ParentViewModel = this;
            TaxCalculationFilter taxCalculationFilter = new TaxCalculationFilter();
            taxCalculationFilter.FYInfo = CurrentFirm.CurrentFYInfo; 
			taxCalculationFilter.FromTaxCalculationDate = CurrentFirm.CurrentFYInfo.DateInUse.GetFirstDayOfMonth();
			taxCalculationFilter.ToTaxCalculationDate  = CurrentFirm.CurrentFYInfo.DateInUse.GetLastDayOfMonth(); 

            taxCalculationViewModel.SetDefaultFilter(taxCalculationFilter);
            taxCalculationViewModel.ApplyFilter();
            if (taxCalculationViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowTaxCalculationsDialog(taxCalculationViewModel);
            }
            taxCalculationViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. Profit and loss also starts on the month of DateInUse.
        /// </summary>
        public void ShowProfitLoss()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            ProfitLossViewModel profitLossViewModel = new ProfitLossViewModel(_repositoryManager);
            profitLossViewModel.ParentViewModel = this;
            ProfitLossFilter profitLossFilter = new ProfitLossFilter();
            profitLossFilter.FYInfo = CurrentFirm.CurrentFYInfo; 
			profitLossFilter.FromProfitLossDate = CurrentFirm.CurrentFYInfo.DateInUse.GetFirstDayOfMonth();
			profitLossFilter.ToProfitLossDate  = CurrentFirm.CurrentFYInfo.DateInUse.GetLastDayOfMonth(); 

            profitLossViewModel.SetDefaultFilter(profitLossFilter);
            profitLossViewModel.ApplyFilter();
            if (profitLossViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowProfitLossDialog(profitLossViewModel);
            }
            profitLossViewModel.Dispose();
        }

        /// <summary>
        /// Uses the installed license when GetLicense finds a valid one, and otherwise the demo
        /// license. The License created first is replaced by GetLicense's result, so only the null
        /// check decides which one is shown.
        /// </summary>
        public void ShowAbout()
        {
            About about = new About();
            about.ApplicationName = StringResource.ApplicationName;
            about.Copyright = StringResource.Copyright;
            about.ApplicationVersion = StringResource.ApplicationVersion;
            License license = new License();
            license = this.GetLicense();
            String liceseData = "";
            if (license == null)
            {
                license = GetDemoLicense();
            }
            // Builds six lines of the form label, Colon, Space, value, NewLine, for id, name, key,
            // email, address and user count. The phone value in the license is not shown.
            liceseData = GlobalUtilities.ID + GlobalUtilities.Colon + GlobalUtilities.Space + license.Id + GlobalUtilities.NewLine;
            liceseData = liceseData + GlobalUtilities.Name + GlobalUtilities.Colon + GlobalUtilities.Space + license.Name + GlobalUtilities.NewLine;
            liceseData = liceseData + GlobalUtilities.Key + GlobalUtilities.Colon + GlobalUtilities.Space + license.Key + GlobalUtilities.NewLine;
            liceseData = liceseData + GlobalUtilities.Email + GlobalUtilities.Colon + GlobalUtilities.Space + license.Email + GlobalUtilities.NewLine;
            liceseData = liceseData + GlobalUtilities.Address + GlobalUtilities.Colon + GlobalUtilities.Space + license.Address + GlobalUtilities.NewLine;
            liceseData = liceseData + GlobalUtilities.User + GlobalUtilities.Colon + GlobalUtilities.Space + license.UsersText + GlobalUtilities.NewLine;
            
            
            about.LIcenseDetails = liceseData;
            AboutViewModel aboutViewModel = new AboutViewModel(ref about);
            aboutViewModel.ParentViewModel = this;
            NavigationActions.ShowAboutDialog(aboutViewModel);
            aboutViewModel.Dispose();
        }

        /// <summary>
        /// Shows the searchable-object help for items by passing the Item resource string to
        /// ShowSearchableObjectInformation.
        /// </summary>
        public void ShowSearchableObjectInformationOnItem()
        {
            this.ShowSearchableObjectInformation(StringResource.Item);
        }

        /// <summary>
        /// The given string becomes SearchableObject, and its view model fills defaults before the
        /// dialog opens.
        /// </summary>
        public void ShowSearchableObjectInformation(string obj)
        {
            SearchableObjectInformation searchableObjectInformation = new SearchableObjectInformation();
            searchableObjectInformation.SearchableObject = obj;
            SearchableObjectInformationViewModel searchableObjectInformationViewModel = new SearchableObjectInformationViewModel(ref searchableObjectInformation, _repositoryManager);
            searchableObjectInformationViewModel.ParentViewModel = this;
            searchableObjectInformationViewModel.SetDefaultValues();
            NavigationActions.ShowSearchableObjectInformationDialog(searchableObjectInformationViewModel);
            searchableObjectInformationViewModel.Dispose();
        }

        /// <summary>
        /// The user is passed by ref, so the dialog can work on the same object as CurrentUser or
        /// put a different one in its place.
        /// </summary>
        public void ShowChangePassword()
        {
            User user = this.CurrentUser;
            ChangePassword changePassword = new ChangePassword();
            ChangePasswordViewModel changePasswordViewModel = new ChangePasswordViewModel(ref user, ref changePassword, _repositoryManager);
            changePasswordViewModel.ParentViewModel = this;
            NavigationActions.ShowChangePasswordDialog(changePasswordViewModel);
            // After a confirmed change, the new password is copied onto CurrentUser. That keeps
            // the in-memory user current even if the dialog replaced the local reference.
            if (changePasswordViewModel.PasswordUpdated == true)
            {
                if (CurrentUser == null)
                {
                    throw new ArgumentNullException("User");
                }
                // Sets ExcludeHidden to false after every confirmed password change, whatever the
                // saved working mode is.
                Properties.Settings.Default.ExcludeHidden = false;
                CurrentUser.Password = user.Password;
            }

            changePasswordViewModel.Dispose();

        }

        /// <summary>
        /// Opens the user guide path with Process.Start, which hands it to the program registered
        /// for that file type. Any exception, such as a missing file, is caught and its message is
        /// shown in an error box.
        /// </summary>
        public void ShowUserGuide()
        {
            string helpFilePath = GlobalUtilities.GetUserGuidePath();

            try
            {
                Process.Start(helpFilePath);
            }
            catch (Exception e)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Help_Not_Loaded,StringResource.Error_Details, e.Message, StringResource.Close);
            }
            
        }

        /// <summary>
        /// Filters by the whole firm object rather than an id. It is called from LoadFirm and
        /// SaveBill when CanShowLowStockAlerts allows, and needs no administrative rights.
        /// </summary>
        public void ShowStockAlerts()
        {
            StockAlertViewModel stockAlertViewModel = new StockAlertViewModel(_repositoryManager);
            stockAlertViewModel.ParentViewModel = this;
            StockAlertFilter stockAlertFilter = new StockAlertFilter();
            stockAlertFilter.Firm = CurrentFirm; 
            stockAlertViewModel.SetDefaultFilter(stockAlertFilter);
            stockAlertViewModel.ApplyFilter();
            if (stockAlertViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowStockAlertsDialog(stockAlertViewModel);
            }
            stockAlertViewModel.Dispose();


        }

        /// <summary>
        /// Throws when no firm is loaded. If the firm is no longer found, the old object is kept,
        /// and the title is refreshed either way.
        /// </summary>
        public void UpdateCurrentFirm()
        {
            if (this.CurrentFirm == null)
            {
                throw new ArgumentNullException("CurrentFirm");
            }

            Firm firm = _repositoryManager.FirmRepository.GetFirm(this.CurrentFirm.FirmId);
            if (firm != null)
            {
                CurrentFirm = firm;
            }

            base.OnPropertyChanged("TitleName");
        }

        /// <summary>
        /// Clears the firm and the user's last-used firm id, then saves the user. As a result,
        /// IsFirmLoaded becomes false and the next LoadDefaultFirm opens firm management.
        /// </summary>
        public void HandleCurrentFirmDeletionEvent()
        {
            CurrentFirm = null;
            CurrentUser.LastUsedFirmId = null;
            _repositoryManager.UserRepository.UpdateUser(CurrentUser); 
            base.OnPropertyChanged("TitleName");
        }

        /// <summary>
        /// Does nothing when no firm is loaded. Otherwise it builds a fresh bill for the current
        /// financial year with default discount and extra charge, gives it the next bill number,
        /// and hands it to the bill view model, which then resets.
        /// </summary>
        public void ResetBillWorkspace()
        {
            if (CurrentFirm != null)
            {
                _nextBillNumber = GlobalUtilities.InvalidNumber;
                _nextBillNumber = _repositoryManager.BillRepository.GetNextBillNumber(CurrentFirm);
                _currentBill = new Bill();
                _currentBill.FYInfo = this.CurrentFirm.CurrentFYInfo;

                Discount discount = new Discount();
                discount.SetDefaultValues();
                _currentBill.Discount = discount;

                ExtraCharge extraCharge = new ExtraCharge();
                extraCharge.SetDefaultValues();
                _currentBill.ExtraCharge = extraCharge;

                // Example: the repository returns 42, so the new bill is numbered 42. If it
                // returns InvalidNumber, the bill is numbered 0.
                if (_nextBillNumber !=GlobalUtilities.InvalidNumber)
                {
                    _currentBill.BillNumber = _nextBillNumber; 
                }
                else
                {
                    _currentBill.BillNumber = 0; 
                }
                // Both _currentBill and the bill view model now refer to the same new bill. The
                // save methods rely on this when they read _currentBill.BillDate.
                this.CurrentBillViewModel.Bill = this._currentBill;
                this.CurrentBillViewModel.Reset();
                OnPropertyChanged("DateInUseText");
            }
            
        }

        /// <summary>
        /// Continues only when the bill view model exists and its Save returns true. On a failed
        /// save nothing is printed and the bill is kept for correction.
        /// </summary>
        public void SaveAndPrintBill()
        {            
			if ((this.CurrentBillViewModel != null) && (this.CurrentBillViewModel.Save() == true))
            {
                // The date in use moves to the saved bill's date and is stored. The next bill and
                // the date-based reports then default to that date.
                CurrentFirm.CurrentFYInfo.DateInUse = _currentBill.BillDate;
                _repositoryManager.FYInfoRepository.UpdateFYInfo(CurrentFirm.CurrentFYInfo);
				this.CurrentBillViewModel.Print();
                ResetBillWorkspace();
            }
        }

        /// <summary>
        /// Does nothing when no bill view model exists.
        /// </summary>
        public void GetReadyToAcceptItemCodesThroughBarcode()
        {
            if (this.CurrentBillViewModel != null)
            {
                this.CurrentBillViewModel.GetReadyToAcceptItemCodesThroughBarcode = true;
            }

        }

        /// <summary>
        /// Same steps as SaveAndPrintBill without printing. Afterwards it may also show low-stock
        /// alerts, since the save can lower stock.
        /// </summary>
        public void SaveBill()
        {
			if ((this.CurrentBillViewModel != null) && (this.CurrentBillViewModel.Save() == true))
            {
                CurrentFirm.CurrentFYInfo.DateInUse = this._currentBill.BillDate;
                _repositoryManager.FYInfoRepository.UpdateFYInfo(CurrentFirm.CurrentFYInfo);
                ResetBillWorkspace();
                if (CanShowLowStockAlerts() == true)
                {
                    this.ShowStockAlerts();
                }
            }
        }

        /// <summary>
        /// Does nothing until the bill view model exists, and ResetBillWorkspace also needs a
        /// loaded firm.
        /// </summary>
        public void ResetBill()
        {
            if (this.CurrentBillViewModel != null)
            {
                ResetBillWorkspace();
            }
        }

        /// <summary>
        /// Toggles billing only when a firm is loaded, and otherwise forces it off. Either way the
        /// bill in progress is replaced by a fresh one. Example: stopping and restarting billing
        /// discards any lines entered.
        /// </summary>
        public void StartStopBilling()
        {
			if (this.IsFirmLoaded == true)
            {
                this.IsBilling = !(this.IsBilling);
            }
            else
            {
                this.IsBilling = false;
            }
            if (this.CurrentBillViewModel != null)
            {
                ResetBillWorkspace();
            }
            base.OnPropertyChanged("IsBilling");
        }

        /// <summary>
        /// Throws when no user is logged on. The setting and the in-memory mode change even if
        /// saving the user fails. Only the notifications depend on a successful save, and the bill
        /// is reset in both cases.
        /// </summary>
        public void SwitchToNormalMode()
        {
            if (CurrentUser == null)
            {
                throw new ArgumentNullException("User");
            }
            Properties.Settings.Default.ExcludeHidden = true;
            CurrentUser.LastUsedWorkingMode = StringResource.WorkingModeNormal;
            Boolean result = _repositoryManager.UserRepository.UpdateUser(this.CurrentUser);
            if (result == true)
            {
                base.OnPropertyChanged("IsWorkingModeNormal");
                base.OnPropertyChanged("IsWorkingModeAdvance");
            }
            this.ResetBill();
        }

        /// <summary>
        /// Mirror of SwitchToNormalMode. It turns ExcludeHidden off and stores the Advance mode
        /// string.
        /// </summary>
        public void SwitchToAdvanceMode()
        {
            if (CurrentUser == null)
            {
                throw new ArgumentNullException("User");
            }
            Properties.Settings.Default.ExcludeHidden = false;
            CurrentUser.LastUsedWorkingMode = StringResource.WorkingModeAdvance;
            Boolean result = _repositoryManager.UserRepository.UpdateUser(this.CurrentUser);
            if (result == true)
            {
                base.OnPropertyChanged("IsWorkingModeNormal");
                base.OnPropertyChanged("IsWorkingModeAdvance");
            }
            this.ResetBill();
        }

        /// <summary>
        /// Requires administrative rights. A new Option object is passed by ref to the view model,
        /// which fills it.
        /// </summary>
        public void ShowOptions()
        {
            if (this.CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            Option option = new Option();
            OptionViewModel optionViewModel = new OptionViewModel(ref option, _repositoryManager);
            optionViewModel.ParentViewModel = this;
            NavigationActions.ShowOptionsDialog(optionViewModel);
            optionViewModel.Dispose();
        }

        /// <summary>
        /// Requires administrative rights. Taxes are filtered by the current firm's id.
        /// </summary>
        public void ShowTaxes()
        {
            if (CurrentUser.HasAdministrativeRights() != true)
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
                return;
            }
            TaxListViewModel taxListViewModel = new TaxListViewModel(_repositoryManager);
            taxListViewModel.ParentViewModel = this;
            TaxFilter taxFilter = new TaxFilter();            
            taxFilter.FirmId = CurrentFirm.FirmId;
            taxListViewModel.SetDefaultFilter(taxFilter);
            taxListViewModel.ApplyFilter();
            if (taxListViewModel.BackgroundWorker.IsCancelled != true)
            {
                NavigationActions.ShowTaxListDialog(taxListViewModel);
            }
            taxListViewModel.Dispose();
        }

        /// <summary>
        /// Shows the license dialog on a new License object passed by ref, with no rights check.
        /// </summary>
        public void ShowLicense()
        {           
            License license = new License();
            LicenseViewModel licenseViewModel = new LicenseViewModel(ref license, _repositoryManager);
            licenseViewModel.ParentViewModel = this;
            NavigationActions.ShowLicenseDialog(licenseViewModel);
            licenseViewModel.Dispose();
        }

        /// <summary>
        /// The warning shows this machine's processor id and the remaining evaluation days.
        /// </summary>
        public void ShowDemoWarning()
        {
            DemoWarning demoModeErrorMessage = new DemoWarning();
            demoModeErrorMessage.Id = GetID();
            demoModeErrorMessage.RemainingEvaluationDays = GetRemainingDaysInEvaluationPeriod();
            DemoWarningViewModel demoWarningViewModel = new DemoWarningViewModel(ref demoModeErrorMessage);
            demoWarningViewModel.ParentViewModel = this;
            NavigationActions.ShowDemoWarningDialog(demoWarningViewModel);
            // After the dialog closes, IsGenuine is called again rather than reusing the earlier
            // result, so the license file is re-read at that point. The application shuts down
            // only when no days remain and no valid license is found.
            if (demoModeErrorMessage.RemainingEvaluationDays <= 0 && IsGenuine() == false)
            {
                demoWarningViewModel.Dispose();
                CoreController.Instance.PerformShutdown();

            }
        }

        /// <summary>
        /// Returns true exactly when GetLicense returns a license object. The license file is read
        /// again on every call.
        /// </summary>
        public Boolean IsGenuine()
        {
            License license = null;

            license = GetLicense();

            if (license != null)
            {
                return true;
            }

            return false;
        }

        private void IncreaseNexttBillNumber()
        {
            _nextBillNumber = _nextBillNumber + 1;
        }

        /// <summary>
        /// Passes a filter holding only the current firm's id to the item repository by ref, and
        /// returns its answer unchanged. A loaded firm is needed.
        /// </summary>
        public Boolean CanShowLowStockAlerts()
        {
            Boolean ShowLowStockAlerts = false;
            ItemFilter itemFilter = new ItemFilter();
            itemFilter.FirmId = CurrentFirm.FirmId;
            ShowLowStockAlerts = _repositoryManager.ItemRepository.CanShowLowStockAlerts(ref itemFilter);
            return ShowLowStockAlerts;
        }

        /// <summary>
        /// A null path from the file dialog means nothing was chosen, so nothing happens.
        /// </summary>
        private void InstallLicense()
        {
            String licenseFilePath = NavigationActions.ShowFileFolderDialog();
            if (licenseFilePath != null)
            {
                string newLicenseFilePath = GlobalUtilities.GetInstallationPath();
                newLicenseFilePath = newLicenseFilePath + GlobalUtilities.LicenseFileName + GlobalUtilities.FullStop + GlobalUtilities.LicenseFileExtension;
                // Copies the chosen file over the license file in the installation folder,
                // overwriting any existing one. The name is built from LicenseFileName, FullStop
                // and LicenseFileExtension, the same path GetLicense reads.
                File.Copy(licenseFilePath, newLicenseFilePath, true);

                // Checks the copied file at once by reading it back through IsGenuine, and reports
                // a valid or an invalid license.
                if (this.IsGenuine() == true)
                {
                    MessageBoxInvoker.Instance.ShowInformation(StringResource.ValidLIcenseInstalledText, StringResource.Close);
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.ApplicationName, "",
                        StringResource.InValidLIcenseInstalledText, StringResource.Close);
                }
            }
        }

        /// <summary>
        /// Counts whole days since the installation date and subtracts them from
        /// MaxEvaluationPeriode. Returns 0 when today is before the installation date or the period
        /// has run out.
        /// </summary>
        private int GetRemainingDaysInEvaluationPeriod()
        {
			int remainingDaysInEvaluationPeriod = 0; 
            DateTime installationDate = DateTime.MinValue;
            
            CoreController.Instance.ReadInstallationDate(ref installationDate);
            
            DateTime currentSystemDate = DateTime.MinValue;
			
            currentSystemDate = DateTime.Now.NullifyTimeComponant();
			
            if (currentSystemDate >=installationDate)
            {
                TimeSpan daysOfUsage = currentSystemDate - installationDate;
				
                // Example with a limit of 30: 10 days of use gives 20, 30 days gives 0, and 35
                // days fails this check and leaves the result at 0.
                if (GlobalUtilities.MaxEvaluationPeriode >= daysOfUsage.Days)
                {
                    remainingDaysInEvaluationPeriod = GlobalUtilities.MaxEvaluationPeriode - daysOfUsage.Days;
                }
            }
            
            return remainingDaysInEvaluationPeriod;
        }

        /// <summary>
        /// Builds a license from the tagged fields of the license file. It returns null unless the
        /// file's id is non-empty and equals this machine's processor id and its key is non-empty.
        /// Any exception while reading or converting also gives null.
        /// </summary>
        private License GetLicense()
        {
            License license = null;
            try
            {
                string studioFilePath = GlobalUtilities.GetInstallationPath();
                studioFilePath = studioFilePath + GlobalUtilities.LicenseFileName + GlobalUtilities.FullStop + GlobalUtilities.LicenseFileExtension;
                BelraRix.StoreAssistant.LicenseManager.Reader.ReadingTool readingTool = new BelraRix.StoreAssistant.LicenseManager.Reader.ReadingTool(studioFilePath);


                String id = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagId, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagId);

                // An empty id means the file holds no usable id, so no license object is built.
                if (!id.IsEmpty())
                {
                    string currentId = GetID();
                    // Links the license to the hardware. A file made for another processor id is
                    // treated as no license.
                    if (id.Equals(currentId) == true)
                    {
                        String key = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagKey, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagKey);

                        if (!key.IsEmpty())
                        {
                            license = new License();
                            license.Key = key;
                            license.Id = currentId;
                            license.Name = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagName, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagName);
                            license.Phone = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagPhone, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagPhone);
                            license.Address = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagAddress, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagAddress);
                            // Convert.ToInt16 gives 0 for a null string. A non-numeric value, or
                            // one outside the Int16 range such as 40000, throws, and the catch
                            // below then turns the result into null.
                            license.Users = Convert.ToInt16(readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagUsers, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagUsers));
                            license.Email = readingTool.GetText(BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.StartTagEmail, BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.EndTagEmail);
                        }
                    }
                }
            }
            catch (Exception)
            {
                license = null;
            }

            return license;
        }

        /// <summary>
        /// Only the id comes from the machine. Every other field is taken from the license
        /// manager's demo constants, so the About dialog still has values to show.
        /// </summary>
        private License GetDemoLicense()
        {
            License license = new License()
            {
                Id = GetID(),
                Key = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoKey,
                Name = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoName,
                Phone = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoPhone,
                Address = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoAddress,
                Users = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoUsers,
                Email = BelraRix.StoreAssistant.LicenseManager.Globals.GlobalUtilities.DemoEmail
            };

            return license;
        }

        /// <summary>
        /// The machine id is the processor id. An empty string means it could not be read.
        /// </summary>
        private string GetID()
        {
            string id = "";
            id = GetProcessorID();

            return id;
        }

        /// <summary>
        /// Queries WMI's Win32_Processor class. With several processors, the loop keeps the last
        /// one's id. No results, or any exception such as a missing ProcessorID value, leaves the
        /// empty string.
        /// </summary>
        private string GetProcessorID()
        {
            string id = "";
            try
            {
                System.Management.ManagementObjectCollection moc = null;
                System.Management.ManagementObjectSearcher mos = null;
                mos = new System.Management.ManagementObjectSearcher("Select * From Win32_processor");
                moc = mos.Get();

                foreach (System.Management.ManagementObject mo in moc)
                {
                    id = mo["ProcessorID"].ToString();
                }
                return id;
            }
            catch (Exception)
            {
                return id;
            }
        }

        #endregion
    }
}
