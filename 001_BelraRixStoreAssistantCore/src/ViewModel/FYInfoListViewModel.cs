using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;
using System;
using System.Collections;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Event;
using BelraRix.StoreAssistant.Core.DataAccess;


namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// ViewModel for list of FYInfos
    /// </summary>
    public class FYInfoListViewModel : WorkspaceViewModel
    {
        #region Fields

        readonly RepositoryManager _repositoryManager;

        FYInfo _selectedItem;

        ObservableCollection<FYInfo> _fYInfos = new ObservableCollection<FYInfo>();
        RelayCommand _newFYInfoCommand;
        RelayCommand _loadFYInfoCommand;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FYInfoListViewModel"/> class.
        /// </summary>
        /// <param name="repositoryManager">The repository manager.</param>
        public FYInfoListViewModel(RepositoryManager repositoryManager)
        {
            // Every repository used below is reached through this manager, so it is required up
            // front.
            if(repositoryManager == null)
            {
                throw new ArgumentNullException("repositoryManager");
            }
            
            _repositoryManager = repositoryManager;
            
            /*
             * Register for the events raised, with action to add that item to the list
             */
            this._repositoryManager.FYInfoRepository.FYInfoAdded += delegate(object sender, FYInfoAddedEventArgs e)
            {
                this.OnFYInfoAddition(sender, e);
            };
        }

        #endregion //Constructors

        #region Presentation Properties

        #region New FYInfo Command

        /// <summary>
        /// Gets the new FYInfo command.
        /// </summary>
        /// <value>The new FYInfo command.</value>
        public ICommand NewFYInfoCommand
        {
            get
            {
                if (_newFYInfoCommand == null)
                {
                    _newFYInfoCommand = new RelayCommand(
                        param => this.NewFYInfo()
                        );
                }
                return _newFYInfoCommand;
            }
        }

        #endregion //New FYInfo Command

        #region Load FYInfo Command

        /// <summary>
        /// Gets the command to load the selected FYInfo item
        /// </summary>
        /// <value>The command to load the selected FYInfo item.</value>
        public ICommand LoadFYInfoCommand
        {
            get
            {
                if (_loadFYInfoCommand == null)
                {
                    _loadFYInfoCommand = new RelayCommand(
                        param => this.LoadFYInfo((IList)param),
                        param => this.CanLoad()
                        );
                }
                return _loadFYInfoCommand;
            }
        }

        #endregion //Load FYInfo Command

        #region FYInfoList

        /// <summary>
        /// Gets the list of fYInfo items
        /// </summary>
        /// <value>List of fYInfo</value>
        public ObservableCollection<FYInfo> FYInfoList
        {
            get
            {
                return _fYInfos;
            }
            private set
            {
                _fYInfos = value;
                this.OnPropertyChanged("FYInfoList");
            }
        }

        #endregion FYInfoList

        #region CurrentFirm

        /// <summary>
        /// Gets the current firm (reference to the parents view-model)
        /// </summary>
        /// <value>The current firm.</value>
        public Firm CurrentFirm
        {
            get
            {
                // Assumes the parent is a MainWndViewModel; any other parent throws
                // InvalidCastException, and a missing parent throws NullReferenceException.
                return ((MainWndViewModel)this.ParentViewModel).CurrentFirm;
            }
        }
        #endregion //CurrentFirm

        #region CurrentUser

        /// <summary>
        /// Gets the current user (reference to the parents view-model)
        /// </summary>
        /// <value>The current user.</value>
        public User CurrentUser
        {
            get
            {
                return ((MainWndViewModel)this.ParentViewModel).CurrentUser;
            }
        }
        #endregion //CurrentUser

        #region TitleName

        /// <summary>
        /// Gets the title name.
        /// </summary>
        /// <value>The title name.</value>
        public string TitleName
        {
            get
            {
                return StringResource.FYInfoList;
            }
        }

        #endregion //TitleName

        #region SelectedItem

        public FYInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }

        #endregion

        #endregion //Presentation Properties

        #region Methods

        #region CanLoad

        /// <summary>
        /// Determines whether this instance can load the specified FYInfo item.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can load; otherwise, <c>false</c>.
        /// </returns>
        private bool CanLoad()
        {
            // Always true, so the load button stays enabled and LoadFYInfo itself reports a
            // missing or multiple selection.
            return true;
        }

        #endregion //CanLoad

        #region NewFYInfo

        /// <summary>
        /// Sets the model and view model for a new fYInfo for editing.
        /// </summary>
        public void NewFYInfo()
        {
            // Only administrators may create a financial year; others get an error and nothing is
            // shown.
            if (!this.CurrentUser.HasAdministrativeRights())
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.InsufficientPrivilages, StringResource.Close);
            }
            else
            {
                FYInfo newFYInfo = new FYInfo();
                newFYInfo.Firm = this.CurrentFirm;
                FYInfoViewModel newFYInfoViewModel = new FYInfoViewModel(ref newFYInfo, this._repositoryManager);
                newFYInfoViewModel.ParentViewModel = this;

                // Shows the dialog modally; IsNewFYInfo is read afterwards to see whether the year
                // was saved.
                NavigationActions.ShowFYInfoDetailsDialog(newFYInfoViewModel);
                // Incentive rates are created only when the dialog left the year no longer new,
                // meaning it was saved and has a FYInfoId.
                if (!newFYInfoViewModel.IsNewFYInfo)
                {
                    StaffFilter staffFilter = new StaffFilter();
                    staffFilter.FirmId = this.CurrentFirm.FirmId;
                    IList<Staff> allStaffs = this._repositoryManager.StaffRepository.GetStaffs(staffFilter);

                    // Every staff member of the firm gets a rate row for the new year, even
                    // without a previous rate to copy.
                    foreach (Staff staff in allStaffs)
                    {
                        IncentiveRate incentiveRate = new IncentiveRate();
                        incentiveRate.StaffId = staff.StaffId;
                        incentiveRate.FYInfoId = newFYInfo.FYInfoId;
                        // If there is no previous year or the staff member has no rate in it,
                        // Single throws and is swallowed, and the rate keeps its default value.
                        try
                        {
                            // The lookup does not depend on the staff member, yet it runs once for
                            // each one.
                            FYInfo prevFYInfo = this._repositoryManager.FYInfoRepository.GetPreviousFYInfo(newFYInfo.FYInfoId);

                            IncentiveRate prevIncentiveRate = staff.IncentiveRates.Where(
                                    delegate(IncentiveRate i)
                                    {
                                        return (i.FYInfoId == prevFYInfo.FYInfoId);
                                    }).Single();
                            // Single never returns null, so this branch runs whenever Single
                            // succeeds.
                            if (prevIncentiveRate != null)
                            {
                                incentiveRate.Rate = prevIncentiveRate.Rate;
                            }
                        }
                        catch(Exception)
                        {
                        }
                        this._repositoryManager.IncentiveRateRepository.AddIncentiveRate(ref incentiveRate);
                    }
                }
                newFYInfoViewModel.Dispose();
            }
        }

        #endregion //NewFYInfo

        #region LoadFYInfo

        /// <summary>
        /// Load other view models to display the details of the selected fYInfo.
        /// This is done by sending a navigation request to the Main View Model.
        /// </summary>
        public void LoadFYInfo(IList obj)
        {
            if (this.ParentViewModel == null)
            {
                throw new ArgumentNullException("ParentViewModel");
            }

            // Both the bound SelectedItem and the passed selection list are checked; the year that
            // gets loaded comes from the list.
            if (this.SelectedItem != null)
            {
                // Exactly one selected row is required; zero or several rows get their own error
                // messages.
                if (obj.Count == 1)
                {
                    FYInfo selectedFYInfo = (FYInfo)obj[0];
                    // The window closes only when the main view model reports the year as loaded.
                    if (((MainWndViewModel)this.ParentViewModel).LoadFYInfo(selectedFYInfo.FYInfoId))
                    {
                        this.CloseCommand.Execute(null);
                    }
                    else
                    {
                        MessageBoxInvoker.Instance.ShowError(StringResource.Error_FYInfo_Loading_Failed, StringResource.Close);
                    }
                }
                else
                {
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_FYInfo_List_MultipleFYInfoSelected, StringResource.Close);
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_FYInfo_List_NoFYInfoSelected, StringResource.Close);
            }
        }
        #endregion //LoadFYInfo

        public void UpdateFYInfoList()
        {
            // Clears the old collection before replacing it.
            if (this._fYInfos != null)
            {
                this._fYInfos.Clear();
            }

            if (this.ParentViewModel != null)
            {
                if (this.CurrentFirm == null)
                {
                    throw new ArgumentNullException("CurrentFirm");
                }
                FYInfoFilter fYInfoFilter = new FYInfoFilter();
                fYInfoFilter.FirmId = this.CurrentFirm.FirmId;

                // A new collection is assigned through FYInfoList, so PropertyChanged is raised for
                // it.
                this.FYInfoList = new ObservableCollection<FYInfo>(this._repositoryManager.FYInfoRepository.GetFYInfos(fYInfoFilter));
                // BubbleSort sorts in place using FYInfo's own ordering.
                this._fYInfos.BubbleSort();
            }
        }
        /// <summary>
        /// Puts each given year back at the same index to refresh its row in bound views. Years not
        /// found in the list are skipped.
        /// </summary>
        public void UpdateFYInfos(ref List<FYInfo> fYInfosToUpdate)
        {
            int index;
            
            foreach (FYInfo fYInfo in fYInfosToUpdate)
            {
                // IndexOf compares using FYInfo's Equals, so an edited copy can still match its
                // row.
                index = this._fYInfos.IndexOf(fYInfo);

                if (index > -1 && index < this._fYInfos.Count)
                {
                    // Remove then Insert raises two collection notifications, and the row keeps
                    // its position.
                    this._fYInfos.Remove(fYInfo);

                    this._fYInfos.Insert(index, fYInfo);
                }
            }
        }
        #region OnFYInfoAddition

        /// <summary>
        /// Called when [fYInfo addition].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="newFYInfo">The new fYInfo.</param>
        private void OnFYInfoAddition(Object sender, FYInfoAddedEventArgs newFYInfo)
        {
            // The new year is appended at the end, not at its sorted place, and is also selected.
            this._fYInfos.Add(newFYInfo.NewFYInfo);
            this.SelectedItem = newFYInfo.NewFYInfo;
        }

        #endregion //OnFYInfoAddition

        #endregion //Methods
    }
}
