/*
 * Owns a tax calculation filter that it shares with a filter view model, which edits the same
 * object. ApplyFilter starts a fresh background worker whose DoWork runs UpdateTaxCalculationList.
 * That method reads the matching bills, sums line amounts per tax, replaces the list and
 * recomputes the totals, while progress events drive the progress display. Print turns the current
 * list into report rows. CurrentFirm and CurrentUser cast the parent to MainWndViewModel, so they
 * need such a parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.Command;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Helper;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.Filter;
using BelraRix.StoreAssistant.Core.Report.DataSet;

namespace BelraRix.StoreAssistant.Core.ViewModel
{
    /// <summary>
    /// Loads, per tax, the taxable amount and the tax of the bills in its filter's date range on a
    /// background worker, keeps two-decimal totals of them and prints them as a report.
    /// </summary>
    public class TaxCalculationViewModel : WorkspaceViewModel
    {
        #region Constructors

        /// <summary>
        /// Field initializers run before this body, so the filter passed by ref below is already a
        /// constructed TaxCalculationFilter.
        /// </summary>
        public TaxCalculationViewModel(RepositoryManager repositoryManager)
        {
            if (repositoryManager == null) { throw new ArgumentNullException("repositoryManager"); }

            _repositoryManager = repositoryManager;

            // The filter view model edits this same filter object, which ApplyFilter later reads.
            _taxCalculationFilterViewModel = new TaxCalculationFilterViewModel(ref this._taxCalculationFilter, this._repositoryManager);
            // Links the filter view model back to this one, so it can reach this view model.
            _taxCalculationFilterViewModel.ParentViewModel = this;
        }

        #endregion

        #region Fields

        RelayCommand _printCommand;

        readonly RepositoryManager _repositoryManager;

        AdvObservableCollection<TaxCalculation> _taxCalculationList = new AdvObservableCollection<TaxCalculation>();
        TaxCalculationFilter _taxCalculationFilter = new TaxCalculationFilter();
        TaxCalculationFilterViewModel _taxCalculationFilterViewModel;

        #endregion

        #region Public Properties

        public override string TitleName
        {
            get
            {
                return StringResource.TaxCalculationListTitle;
            }
        }

        /// <summary>
        /// These totals are plain auto-properties; only UpdateTotals raises change notices for
        /// them.
        /// </summary>
        public double TotalTaxableAmount { get; set; }
        public double TotalTax { get; set; }

        public AdvObservableCollection<TaxCalculation> TaxCalculationList
        {
            get
            {
                return _taxCalculationList;
            }
            set
            {
                _taxCalculationList = value;

                OnPropertyChanged("TaxCalculationList");
            }
        }

        public TaxCalculationFilterViewModel TaxCalculationFilterViewModel
        {
            get
            {
                return _taxCalculationFilterViewModel;
            }
            set
            {
                _taxCalculationFilterViewModel = value;

                OnPropertyChanged("TaxCalculationFilterViewModel");
            }
        }

        public Firm CurrentFirm
        {
            get
            {
                // Throws if the parent is null or is not a MainWndViewModel.
                return ((MainWndViewModel)this.ParentViewModel).CurrentFirm;
            }
        }

        public User CurrentUser
        {
            get
            {
                return ((MainWndViewModel)this.ParentViewModel).CurrentUser;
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
                    // Created on first read and reused afterwards, so every binding shares one
                    // command instance.
                    _printCommand = new RelayCommand(
                        param => this.Print());
                }
                return _printCommand;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs inside DoWork, so on the worker thread. The bills of the date range that hold any
        /// of the filter's lots are read; of each bill only the considerable lines of those lots
        /// in taxable categories count, summed per tax as Bill.TaxCalculation does for one bill.
        /// </summary>
        public void UpdateTaxCalculationList(TaxCalculationFilter taxCalculationFilter)
        {
            if (_taxCalculationList != null)
            {
                // Clears the collection the view is still bound to, so old rows disappear while
                // the new load runs.
                _taxCalculationList.Clear();
            }

            // Reporting 1 moves the indicator off zero as soon as loading begins.
            BackgroundWorker.ReportProgress(1);

            BillFilter billFilter = new BillFilter();
            billFilter.FYInfo = taxCalculationFilter.FYInfo;
            billFilter.FromBillDate = taxCalculationFilter.FromTaxCalculationDate;
            billFilter.ToBillDate = taxCalculationFilter.ToTaxCalculationDate;
            billFilter.Lots = taxCalculationFilter.Lots;

            IList<Bill> bills = _repositoryManager.BillRepository.GetBills(billFilter, ref BackgroundWorker);

            List<TaxCalculation> taxCalculations = new List<TaxCalculation>();
            foreach (Bill bill in bills)
            {
                // Cancellation is checked once per bill. When it is set, the sums gathered so far
                // still become the list and the totals.
                if (BackgroundWorker.CancellationPending)
                {
                    break;
                }

                foreach (BillItemDetail billItemDetail in bill.BillItemDetails)
                {
                    Lot lot = billItemDetail.ItemVarietyDistributionDetail.Lot;
                    // Example: lines of 200 and 100 under tax A and 50 under tax B give two
                    // entries, A with 300 and B with 50. Lines that are not considerable, whose
                    // lot is outside the filter, or whose category is not taxable are skipped.
                    if (billItemDetail.IsConsiderable && taxCalculationFilter.Lots.Contains(lot) && lot.Item.Category.IsTaxable)
                    {
                        TaxCalculation taxCalculation = new TaxCalculation();
                        taxCalculation.Tax = lot.Item.Category.Tax;
                        taxCalculation.TaxableAmount = billItemDetail.Amount;
                        // Entries are equal when their taxes are, so each tax gets one entry.
                        int i = taxCalculations.IndexOf(taxCalculation);
                        if (i >= 0)
                            taxCalculations[i].TaxableAmount += taxCalculation.TaxableAmount;
                        else
                            taxCalculations.Add(taxCalculation);
                    }
                }
            }

            // The field is replaced directly rather than through the property setter, so the
            // change notice is raised by hand below, from the worker thread.
            _taxCalculationList = new AdvObservableCollection<TaxCalculation>(taxCalculations);

            BackgroundWorker.ReportProgress(100);

            OnPropertyChanged("TaxCalculationList");

            // Must run after the list is replaced, because the totals are summed from
            // _taxCalculationList.
            UpdateTotals();
        }

        public override void CancelProgress()
        {
            // CancelAsync only sets CancellationPending; the per-bill check in
            // UpdateTaxCalculationList is what stops the loop.
            BackgroundWorker.CancelAsync();
            BackgroundWorker.IsCancelled = true;
        }

        public void ApplyFilter()
        {
            // Resets the indicator so a new run does not start from the last run's percentage.
            progress.Indicator = 0;
            progress.Text = StringResource.Loading + GlobalUtilities.Space + StringResource.TaxCalculationList;

            // A new worker on every call means handlers attached by earlier runs never fire again.
            BackgroundWorker = new AdvBackgroundWorker();
            BackgroundWorker.IsCancelled = false;
            BackgroundWorker.WorkerReportsProgress = true;
            BackgroundWorker.WorkerSupportsCancellation = true;

            // The shared filter is read when the work starts, so it carries whatever the filter
            // view model set by then.
            BackgroundWorker.DoWork += (object s, DoWorkEventArgs args) => this.UpdateTaxCalculationList(this._taxCalculationFilter);
            // RunWorkerCompleted also fires after a cancellation or an exception in DoWork, so the
            // progress display is always closed.
            BackgroundWorker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs args) => this.CloseProgress();
            BackgroundWorker.ProgressChanged += (object s, ProgressChangedEventArgs args) =>
            {
                progress.Indicator = args.ProgressPercentage;
                this.UpdateProgress();
            };

            BackgroundWorker.RunWorkerAsync();
            this.ShowProgress(this);
        }

        public void SetDefaultFilter(TaxCalculationFilter taxCalculationFilter)
        {
            // Copies into the existing filter object instead of replacing it, so the filter view
            // model keeps editing the same instance.
            this._taxCalculationFilter.CloneFrom(ref taxCalculationFilter);

            // Defaults are applied after the copy so that they are not overwritten by the cloned
            // values.
            this.TaxCalculationFilterViewModel.SetDefaultValues();
            this.OnPropertyChanged("TaxCalculationFilterViewModel");
        }

        /// <summary>
        /// Adds one TaxCalculations row per list entry, in list order. Totals are not written into
        /// the data set; the report form reads them from this view model.
        /// </summary>
        public void Print()
        {
            StoreAssistantDataSet dataSet = new StoreAssistantDataSet();

            // Prints the list as it stands; an empty list gives an empty table.
            foreach (TaxCalculation taxCalculation in TaxCalculationList)
            {
                System.Data.DataRow row = dataSet.Tables["TaxCalculations"].NewRow();
                row["TaxCode"] = taxCalculation.Tax.ModifiedTaxCode;
                row["NameOnBill"] = taxCalculation.Tax.NameOnBill;
                row["TaxName"] = taxCalculation.Tax.TaxName;
                row["TaxableAmount"] = taxCalculation.TaxableAmount;
                row["TaxAmount"] = taxCalculation.TaxAmount;

                dataSet.Tables["TaxCalculations"].Rows.Add(row);
            }

            NavigationActions.ShowTaxCalculationListReport(this, ref dataSet);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Each total is summed first and then rounded. The total properties do not notify on
        /// their own, so these notices refresh the view.
        /// </summary>
        private void UpdateTotals()
        {
            // Math.Round here uses round-half-to-even: a sum of 0.125 becomes 0.12. Summing before
            // rounding matters: two amounts of 0.004 total 0.01, whereas rounding each first would
            // give 0.
            this.TotalTaxableAmount = Math.Round(_taxCalculationList.Sum(t => t.TaxableAmount), 2);
            this.TotalTax = Math.Round(_taxCalculationList.Sum(t => t.TaxAmount), 2);

            OnPropertyChanged("TotalTaxableAmount");
            OnPropertyChanged("TotalTax");
        }

        #endregion
    }
}
