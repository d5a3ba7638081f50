/*
 * Shows a profit and loss list for items, loaded on a background worker through a
 * ProfitLossFilter. That filter is shared with the ProfitLossFilterViewModel created here.
 * ApplyFilter starts the worker, whose DoWork swaps in the repository's list and recomputes the
 * rounded column totals, while progress reports move a progress display. SetDefaultFilter copies a
 * given filter into the shared one and resets the filter view's values. Firm, user and item
 * lookups depend on which parent view model holds this one, and Print copies the current list into
 * a report data set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Filter;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    public class ProfitLossViewModel : WorkspaceViewModel
    {
        #region Constructors

        public ProfitLossViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null) { throw new ArgumentNullException("repositoryManager"); }

            _repositoryManager = repositoryManager;

            // Field initializers run before this body, so _profitLossFilter already exists. The
            // filter view model gets that same instance, so later changes must copy into it, not
            // replace it, to keep the two in step.
            _profitLossFilterViewModel = new ProfitLossFilterViewModel(ref this._profitLossFilter, this._repositoryManager);
            _profitLossFilterViewModel.ParentViewModel = this;
        }

        #endregion

        #region Fields

        RelayCommand _printCommand;

        ProfitLoss _selectedItem;
        readonly RepositoryManager _repositoryManager;

        AdvObservableCollection<ProfitLoss> _profitLossList = new AdvObservableCollection<ProfitLoss>();
        ProfitLossFilter _profitLossFilter = new ProfitLossFilter();
        ProfitLossFilterViewModel _profitLossFilterViewModel;
        ProfitLoss _selectedProfitLoss;

        #endregion

        #region Public Properties

        public string TitleName
        {
            get
            {
                return StringResource.ProfitLossListTitle;
            }
        }

        public ProfitLoss SelectedItem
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
        /// These plain auto-properties raise no change notification; UpdateTotals announces them
        /// explicitly after setting them.
        /// </summary>
        public double TotalSoldStockQuantity { get; set; }
        public double TotalSoldStockAmount { get; set; }
        public double TotalIncentive { get; set; }
        public double TotalProfitLossAmount { get; set; }

        public AdvObservableCollection<ProfitLoss> ProfitLossList
        {
            get
            {
                return _profitLossList;
            }
            set
            {
                _profitLossList = value;

                OnPropertyChanged("ProfitLossList");
            }
        }

        public ProfitLoss SelectedProfitLoss
        {
            get
            {
                return _selectedProfitLoss;
            }
            set
            {
                _selectedProfitLoss = value;

                OnPropertyChanged("SelectedProfitLoss");
            }
        }

        public Item CurrentItem
        {
            get
            {
                // Dispatches on the parent's exact runtime class name, so a parent of any other
                // type, including a subclass of a listed one, ends in the ArgumentNullException.
                Type parentViewModelType = this.ParentViewModel.GetType();

                switch (parentViewModelType.Name)
                {
                    case "LotViewModel":
                        return ((LotViewModel)this.ParentViewModel).CurrentItem;

                    case "LotListViewModel":
                        return ((LotListViewModel)this.ParentViewModel).CurrentItem;
                }
                throw new ArgumentNullException("CurrentItem");
            }
        }

        public ProfitLossFilterViewModel ProfitLossFilterViewModel
        {
            get
            {
                return _profitLossFilterViewModel;
            }
            set
            {
                _profitLossFilterViewModel = value;

                OnPropertyChanged("ProfitLossFilterViewModel");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Uses the same name dispatch as CurrentItem but accepts three parent types; a
                // null ParentViewModel throws at GetType before the switch is reached.
                Type parentViewModelType = this.ParentViewModel.GetType();

                switch (parentViewModelType.Name)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)this.ParentViewModel).CurrentFirm;

                    case "MainWndViewModel":
                        return ((MainWndViewModel)this.ParentViewModel).CurrentFirm;

                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)this.ParentViewModel).CurrentFirm;
                }
                throw new ArgumentNullException("CurrentFirm");
            }
        }

        public User CurrentUser
        {
            get
            {
                Type parentViewModelType = this.ParentViewModel.GetType();

                switch (parentViewModelType.Name)
                {
                    case "MonthWiseSalesViewModel":
                        return ((MonthWiseSalesViewModel)this.ParentViewModel).CurrentUser;

                    case "MainWndViewModel":
                        return ((MainWndViewModel)this.ParentViewModel).CurrentUser;

                    case "DayWiseSalesViewModel":
                        return ((DayWiseSalesViewModel)this.ParentViewModel).CurrentUser;
                }
                throw new ArgumentNullException("CurrentUser");
            }
        }

        #endregion

        #region Public Commands

        public ICommand PrintCommand
        {
            get
            {
                if (_printCommand == null)
                {
                    _printCommand = new RelayCommand(
                        param => this.Print());
                }
                return _printCommand;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs on the worker thread from DoWork. The old list is cleared first, then replaced by a
        /// new collection from the repository, which receives the worker by ref; progress jumps
        /// from 1 to 100 around that one call.
        /// </summary>
        public void UpdateProfitLossList(ProfitLossFilter profitLossFilter)
        {
            if (_profitLossList != null)
            {
                _profitLossList.Clear();
            }

            BackgroundWorker.ReportProgress(1);

            _profitLossList = new AdvObservableCollection<ProfitLoss>(_repositoryManager.LotRepository.GetProfitLossList(profitLossFilter, ref BackgroundWorker));

            BackgroundWorker.ReportProgress(100);

            OnPropertyChanged("ProfitLossList");

            UpdateTotals();
        }

        public override void CancelProgress()
        {
            // Sets both the standard cancellation request and the worker's own IsCancelled flag;
            // the running query holds the same worker object it was given by ref.
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.ProfitLossList;

            // A new worker is built on every call, so handlers are attached once per worker and
            // never stack up from earlier runs.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;

            BackgroundWorker.DoWork += (object s, DoWorkEventArgs args) => this.UpdateProfitLossList(this._profitLossFilter);
            BackgroundWorker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs args) =>
            {
                // The progress display closes however the work ended.
                this.CloseProgress();
                // If GetProfitLossList threw, the old list had already been cleared and not
                // replaced, so the totals recomputed here come out as 0.
                if (args.Error != null)
                {
                    this.UpdateTotals();
                }
            };
            BackgroundWorker.ProgressChanged += (object s, ProgressChangedEventArgs args) => 
            {
                // The percentages from ReportProgress, 1 and then 100, drive the progress
                // indicator.
                progress.Indicator = args.ProgressPercentage;
                this.UpdateProgress();
            };

            BackgroundWorker.RunWorkerAsync();
            this.ShowProgress(this);
        }

        public void SetDefaultFilter(ProfitLossFilter profitLossFilter)
        {
            // CloneFrom copies into the existing filter instead of assigning, because
            // ProfitLossFilterViewModel holds this same object.
            this._profitLossFilter.CloneFrom(ref profitLossFilter);

            this.ProfitLossFilterViewModel.SetDefaultValues();
            this.OnPropertyChanged("ProfitLossFilterViewModel");
        }

        /// <summary>
        /// Each ProfitLoss becomes one row of the data set's ProfitLosses table, so the column
        /// names used here must exist in that table, and every entry needs a non-null Item.
        /// </summary>
        public void Print()
        {
            StoreAssistant.Core.Report.DataSet.StoreAssistantDataSet dataSet = new StoreAssistant.Core.Report.DataSet.StoreAssistantDataSet();

            foreach (ProfitLoss profitLoss in ProfitLossList)
            {
                System.Data.DataRow row = dataSet.Tables["ProfitLosses"].NewRow();
                row["ItemName"] = profitLoss.Item.ItemName;
                row["ShortCode"] = profitLoss.Item.ShortCode;
                row["SoldStockQuantity"] = profitLoss.SoldStockQuantity;
                row["SoldStockAmount"] = profitLoss.SoldStockAmount;
                row["Incentive"] = profitLoss.Incentive;
                row["ProfitLossAmount"] = profitLoss.ProfitLossAmount;

                dataSet.Tables["ProfitLosses"].Rows.Add(row);
            }

            NavigationActions.ShowProfitLossListReport(this, ref dataSet);
        }

        #endregion

        #region Implementation

        private bool CanShowBills()
        {
            return true;
        }

        private bool CanShowLots()
        {
            return true;
        }

        private void UpdateTotals()
        {
            // Each column is summed at full precision and rounded once, so values 1.004 and 1.004
            // total 2.01, where rounding each first would give 2.00; an empty list gives 0.
            this.TotalSoldStockQuantity = Math.Round(_profitLossList.Sum(b => b.SoldStockQuantity), 2);
            this.TotalSoldStockAmount = Math.Round(_profitLossList.Sum(b => b.SoldStockAmount), 2);
            this.TotalIncentive = Math.Round(_profitLossList.Sum(b => b.Incentive), 2);
            this.TotalProfitLossAmount = Math.Round(_profitLossList.Sum(b => b.ProfitLossAmount), 2);

            OnPropertyChanged("TotalSoldStockAmount");
            OnPropertyChanged("TotalSoldStockQuantity");
            OnPropertyChanged("TotalIncentive");
            OnPropertyChanged("TotalProfitLossAmount");
        }

        #endregion
    }
}
