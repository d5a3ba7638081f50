/*
 * Sets up a fixed-size options dialog and fills three combo boxes when the window is built: bill
 * template names come from GlobalUtilities, and both printer lists come from the printers
 * installed on the machine. Each loader catches its own exceptions and passes them to
 * ReportException, so one failing list does not stop the others from loading.
 */
using System.Collections.Generic;
using System.Windows;
using System.Drawing.Printing;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for OptionsWnd.xaml
    /// </summary>
    public partial class OptionsWnd 
    {
        // constructor
        public OptionsWnd()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because the named combo boxes only exist once
            // the XAML has been loaded.
            PreLoadingSettings();
        }

        // private methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;

            LoadBillTemplates();
            LoadBillPrinterNames();
            LoadBarcodeLabelPrinterNames();
        }

        private void LoadBillTemplates()
        {
            try
            {
                List<string> billTemplateNames = GlobalUtilities.GetBillTemplates();
                // A null or empty list leaves the combo box empty. Items are appended, so loading
                // twice would show duplicates.
                if (billTemplateNames != null && billTemplateNames.Count > 0)
                {
                    foreach (var item in billTemplateNames)
                    {
                        this.cmbBillTemplate.Items.Add(item);

                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is reported, not rethrown, so PreLoadingSettings still goes on to
                // load the printer lists.
                ex.ReportException(ex.Message);
            }
        }

        private void LoadBillPrinterNames()
        {
            try
            {
                // InstalledPrinters yields printer names as strings, and each name is added as one
                // combo item.
                if (PrinterSettings.InstalledPrinters.Count > 0)
                {
                    for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                    {
                        this.cmbBillPrinterName.Items.Add(PrinterSettings.InstalledPrinters[i]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.ReportException(ex.Message);
            }
        }

        private void LoadBarcodeLabelPrinterNames()
        {
            try
            {
                // Reads the same installed-printer list as the bill printer loader, so both combo
                // boxes offer identical choices.
                if (PrinterSettings.InstalledPrinters.Count > 0)
                {
                    for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                    {
                        this.cmbBarcodeLabelPrinterName.Items.Add(PrinterSettings.InstalledPrinters[i]);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.ReportException(ex.Message);
            }
        }

        private OptionViewModel ViewModel()
        {
            // The as-cast returns null when DataContext is unset or not an OptionViewModel, so
            // callers must check the result.
            return this.DataContext as OptionViewModel;
        }

        private void rbIsSpecialYes_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void rbIsSpecialNo_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
