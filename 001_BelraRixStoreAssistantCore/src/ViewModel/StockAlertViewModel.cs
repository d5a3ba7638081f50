/*
 * Lists low-stock alerts loaded on a background worker according to a filter, and lets the user
 * clear the low-stock flag for the selected alerts or for every listed alert. The filter instance
 * is created here, passed by ref to StockAlertFilterViewModel and never reassigned;
 * SetDefaultFilter copies values into it, so ApplyFilter loads with whatever it currently holds.
 * Each ApplyFilter call creates a new worker. That worker's DoWork runs UpdateStockAlertList, its
 * progress reports drive the progress display, and CancelProgress flags it. Disabling an alert
 * reloads its item, writes IsLowStockAlert = false through the item repository and removes the
 * alert from the list. CurrentFirm and CurrentUser require the parent to be a MainWndViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Properties;
using System.ComponentModel;
using System.Windows.Input;


namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class StockAlertViewModel : WorkspaceViewModel
    {
        #region Variables

        /// <summary>
        /// Never replaced, only copied into by SetDefaultFilter. This keeps the instance handed to
        /// the filter view model the same one that ApplyFilter reads.
        /// </summary>
        StockAlertFilter _stockAlertFilter = new StockAlertFilter();
        AdvObservableCollection<StockAlert> _stockAlertList = new AdvObservableCollection<StockAlert>();
        readonly RepositoryManager _repositoryManager;
        StockAlert _selectedItem;
        
        StockAlert _selectedStockAlert;
        StockAlertFilterViewModel _stockAlertFilterViewModel;

        private RelayCommand _disableCommand;
        private RelayCommand _disableAllCommand;

        #endregion

        #region Constructors

        public StockAlertViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null)
                throw new ArgumentNullException("repositoryManager");
            this._repositoryManager = repositoryManager;
            // The filter is passed by ref, and the filter view model gets this view model as its
            // parent.
            _stockAlertFilterViewModel = new StockAlertFilterViewModel(ref _stockAlertFilter, _repositoryManager);
            _stockAlertFilterViewModel.ParentViewModel = this;
        }

        #endregion

        #region Properties
        
        public string TitleName
        {
            get { return StringResource.StockAlertListTitle; }
        }

        public StockAlert SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }
        
        public AdvObservableCollection<StockAlert> StockAlertList
        {
            get { return _stockAlertList; }
            set
            {
                _stockAlertList = value;
                base.OnPropertyChanged("StockAlertList");
            }
        }


        public StockAlert SelectedStockAlert
        {
            get { return _selectedStockAlert; }
            set
            {
                _selectedStockAlert = value;
                OnPropertyChanged("SelectedStockAlert");
            }
        }

        public StockAlertFilterViewModel StockAlertFilterViewModel
        {
            get { return _stockAlertFilterViewModel; }
            set 
            { 
                _stockAlertFilterViewModel = value;
                OnPropertyChanged("StockAlertFilterViewModel");
            }
        }

        /// <summary>
        /// Uses the same type-name dispatch as CurrentUser. A parent of any other type throws
        /// ArgumentNullException, and a null parent fails at GetType.
        /// </summary>
        public Firm CurrentFirm
        {
            get
            {
                string parentViewModel = ParentViewModel.GetType().Name;
                switch (parentViewModel)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        public User CurrentUser
        {
            get
            {
                string parentViewModel = ParentViewModel.GetType().Name;
                switch (parentViewModel)
                {
                    case "MainWndViewModel":
                        return ((MainWndViewModel)ParentViewModel).CurrentUser;
                }
                throw new ArgumentNullException("CurrentUser");
            }
        }

        /// <summary>
        /// The command parameter is cast to IList, the set of alerts to disable. CanDisable returns
        /// true, so the command is never disabled.
        /// </summary>
        public ICommand DisableCommand
        {
            get
            {
                if (_disableCommand == null)
                {
                    _disableCommand = new RelayCommand(
                                                        param => this.Disable((IList)param), 
                                                        param => this.CanDisable()
                                                        );
                }

                return _disableCommand;
            }
        }

        public ICommand DisableAllCommand
        {
            get
            {
                if (_disableAllCommand == null)
                {
                    _disableAllCommand = new RelayCommand(
                                                            param => this.DisableAll(),
                                                            param => this.CanDisableAll()
                                                            );
                }

                return _disableAllCommand;
            }
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Runs inside the worker's DoWork. The old list is cleared first, then the field is
        /// replaced with a new collection built from the repository query, which receives the
        /// worker by ref. Progress 1 and 100 bracket the query. Because the instance changes,
        /// raising StockAlertList is what makes bindings pick up the new collection.
        /// </summary>
        public void UpdateStockAlertList(StockAlertFilter stockAlertFilter)
        {
            if (_stockAlertList != null)
                _stockAlertList.Clear();
            BackgroundWorker.ReportProgress(1);
            _stockAlertList = new AdvObservableCollection<StockAlert>(_repositoryManager.ItemRepository.GetStockAlertList(stockAlertFilter, ref BackgroundWorker));
            BackgroundWorker.ReportProgress(100);
            OnPropertyChanged("StockAlertList");
        }

        /// <summary>
        /// Both CancelAsync and the IsCancelled flag are set on the worker that the running query
        /// received.
        /// </summary>
        public override void CancelProgress()
        {
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            // The indicator is reset to 0 and a loading caption is set before the new worker
            // starts.
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.StockAlertList;
            // A fresh worker is created on every call, so handlers attached in earlier runs are
            // not on it.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;
            BackgroundWorker.DoWork += delegate(object s, DoWorkEventArgs args)
            {
                UpdateStockAlertList(this._stockAlertFilter);
            };
            // RunWorkerCompleted is raised whether the work finished, was cancelled or threw, so
            // the progress display is closed in every case.
            BackgroundWorker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs args)
            {
                CloseProgress();
            };
            BackgroundWorker.ProgressChanged += delegate(object s, ProgressChangedEventArgs args)
            {
                progress.Indicator = (int)args.ProgressPercentage;
                UpdateProgress();
            };
            BackgroundWorker.RunWorkerAsync();
            // The worker is started before the progress display is shown.
            ShowProgress(this);
        }

        /// <summary>
        /// Copies into the existing filter instead of replacing it, then has the filter view model
        /// reset its default values and raises a change so the filter bindings refresh.
        /// </summary>
        public void SetDefaultFilter(StockAlertFilter stockAlertFilter)
        {
            _stockAlertFilter.CloneFrom(ref stockAlertFilter);
            this.StockAlertFilterViewModel.SetDefaultValues();
            OnPropertyChanged("StockAlertFilterViewModel");
        }

        /// <summary>
        /// SelectedItem must be set, but every alert in obj is processed, not only SelectedItem. An
        /// alert whose item is no longer found in the repository is skipped and stays in the list.
        /// </summary>
        public void Disable(IList obj)
        {
            if (this.SelectedItem != null)
            {
                // Goes backwards: obj may be the grid's selection, which loses each alert removed
                // from _stockAlertList, and the entries yet to be visited must not shift.
                for (int i = obj.Count - 1; i >= 0; i--)
                {
                    // The stored item is loaded by id and written back with only IsLowStockAlert
                    // changed.
                    Item item = _repositoryManager.ItemRepository.GetItem(((StockAlert)obj[i]).Item.ItemId);
                    if (item != null)
                    {
                        item.IsLowStockAlert = false;
                        _repositoryManager.ItemRepository.UpdateItem(item);
                        this._stockAlertList.Remove((StockAlert)obj[i]);
                    }
                }
            }
            else
            {
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_StockAlertList_NoStockAlertListSelected, StringResource.Close);
            }
        }

        /// <summary>
        /// Walks backwards so that removing index i does not shift the entries still to be visited.
        /// Alerts whose item is not found are left in place by this first loop.
        /// </summary>
        private void DisableAll()
        {
            for (int i = this._stockAlertList.Count - 1; i >= 0; i--)
            {
                Item item = _repositoryManager.ItemRepository.GetItem(this._stockAlertList[i].Item.ItemId);
                if (item != null)
                {
                    item.IsLowStockAlert = false;
                    _repositoryManager.ItemRepository.UpdateItem(item);
                    this._stockAlertList.Remove(this._stockAlertList[i]);
                }
            }

            // Removes whatever rows remain after the first pass, so the list ends empty. The items
            // behind those rows were not updated.
            for (int i = this._stockAlertList.Count - 1; i >= 0; i--)
            {
                this._stockAlertList.Remove(this._stockAlertList[i]);
            }
        }

        /// <summary>
        /// Returns true, so Disable is always allowed and its own SelectedItem check does the
        /// gating.
        /// </summary>
        private bool CanDisable()
        {
            return true;
        }

        private bool CanDisableAll()
        {
            return true;
        }

        #endregion

    }
}
