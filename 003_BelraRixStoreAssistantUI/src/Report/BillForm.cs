// Namespace includes
#region Namespace

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;
using Microsoft.Reporting.WinForms;
using System.Drawing;
using System.Drawing.Imaging;
using BelraRix.StoreAssistant.Core.Report.DataSet;

#endregion

namespace BelraRix.StoreAssistant.UI.Report
{
    /// <summary>
    /// Used to display bill
    /// </summary>
    public class BillForm : Form
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Only Dispose reads this container and releases it when it is not null;
        /// InitializeComponent never assigns it, so it stays null unless a component is added to
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are released only on an explicit Dispose (disposing is true), not when
            // the finalizer runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(964, 662);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.Print += new Microsoft.Reporting.WinForms.ReportPrintEventHandler(this.reportViewer1_Print);
            this.reportViewer1.Load += new System.EventHandler(this.reportViewer1_Load);
            // 
            // BillForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(964, 662);
            this.Controls.Add(this.reportViewer1);
            this.Name = "BillForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.BillForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data context.
        /// </summary>
        /// <value>
        /// The data context.
        /// </value>
        public object DataContext { get; set; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="BillForm"/> class.
        /// </summary>
        /// <param name="storeAssistantDataSet">The store assistant data set.</param>
        /// <param name="currentPageNumber">The current page number.</param>
        /// <param name="totalPages">The total pages.</param>
        /// <param name="copies">The copies.</param>
        /// <exception cref="System.ArgumentNullException">storeAssistantDataSet</exception>
        public BillForm(ref StoreAssistantDataSet storeAssistantDataSet, int currentPageNumber, int totalPages, short copies)
        {
            // A null data set is refused here, before any UI is built, because
            // LoadReportParameters reads its BillItemDetails and TaxCalculations tables during
            // form Load.
            if (storeAssistantDataSet == null)
                throw new ArgumentNullException("storeAssistantDataSet");
            _storeAssistantDataSet = storeAssistantDataSet;
            // The page number and page count decide whether totals or the Continued text are
            // printed; copies is passed on to the printer in Print.
            _currentPageNumber = currentPageNumber;
            _totalPages = totalPages;
            _copies = copies;
            // InitializeComponent subscribes BillForm_Load to the form's Load event, so showing
            // the form is what starts rendering and printing.
            InitializeComponent();
        }

        /// <summary>
        /// Preloading Settings for this form
        /// </summary>
		void PreLoadingSettings()
		{
            // DataContext must already hold a BillViewModel when the form loads; another type
            // raises InvalidCastException here, outside the try block in LoadReportParameters.
            Text = ((Core.ViewModel.BillViewModel)DataContext).TitleName;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = true;
		}

		/// <summary>
		/// Events handler to initialize the report
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		void BillReportForm_Load(object sender, System.EventArgs e)
		{
		    PreLoadingSettings();
            LoadReportParameters();
		}

        /// <summary>
        /// Configures the local report, fills it with the data set and view-model values, renders
        /// it to EMF pages and sends them to the printer, then closes the form whether printing
        /// worked or failed.
        /// </summary>
        private void LoadReportParameters()
        {
            try
            {
                // Local mode makes the viewer read a .rdlc file from disk instead of asking a
                // report server.
                reportViewer1.ProcessingMode = ProcessingMode.Local;
                // The folder is joined to the file name by plain concatenation, so it must already
                // end with a path separator.
                string reportPath = GlobalUtilities.GetBillTemplateFolder();
                string defaultTemplate = GlobalUtilities.GetDefaultBillTemplate();
                if (defaultTemplate != null)
                {
                    // The template name, GlobalUtilities.FullStop and "rdlc" are appended to the
                    // folder to build the template's file path.
                    reportPath = reportPath + defaultTemplate + GlobalUtilities.FullStop + "rdlc";
                    reportViewer1.LocalReport.ReportPath = reportPath;
                    // The names given to each ReportDataSource must match the dataset names
                    // declared inside the .rdlc template, or the report cannot bind its tables.
                    ReportDataSource rdsBillItemDetails = new ReportDataSource("BillItemDetailsDataSet", _storeAssistantDataSet.Tables["BillItemDetails"]);
                    reportViewer1.LocalReport.DataSources.Clear();
                    reportViewer1.LocalReport.DataSources.Add(rdsBillItemDetails);

                    ReportDataSource rdsTaxCalculationsText = new ReportDataSource("TaxCalculationsDataSet", _storeAssistantDataSet.Tables["TaxCalculations"]);
                    reportViewer1.LocalReport.DataSources.Add(rdsTaxCalculationsText);

                    // Each parameter name must exist in the template; SetParameters with an
                    // unknown name throws and lands in the catch below, which cancels printing.
                    ReportParameter repFirmName = new ReportParameter("FirmName", ((Core.ViewModel.BillViewModel)DataContext).CurrentFirm.FirmName);
                    reportViewer1.LocalReport.SetParameters(repFirmName);
                    // The show/hide flags travel as the text of a boolean so the template can
                    // decide whether to display the firm name and address.
                    ReportParameter repShowFirmName = new ReportParameter("ShowFirmName", GlobalUtilities.ShouldShowFirmName().ToString());
                    reportViewer1.LocalReport.SetParameters(repShowFirmName);

                    ReportParameter repFirmAddress = new ReportParameter("FirmAddress", ((Core.ViewModel.BillViewModel)DataContext).CurrentFirm.FirmAddress);
                    reportViewer1.LocalReport.SetParameters(repFirmAddress);
                    ReportParameter repShowFirmAddress = new ReportParameter("ShowFirmAddress", GlobalUtilities.ShouldShowFirmAddress().ToString());
                    reportViewer1.LocalReport.SetParameters(repShowFirmAddress);

                    ReportParameter repCustomerNameText = new ReportParameter("CustomerNameText", StringResource.CustomerName);
                    reportViewer1.LocalReport.SetParameters(repCustomerNameText);
                    ReportParameter repCustomerName = new ReportParameter("CustomerName", ((Core.ViewModel.BillViewModel)DataContext).CustomerName);
                    reportViewer1.LocalReport.SetParameters(repCustomerName);

                    ReportParameter repAttendantNameText = new ReportParameter("AttendantText", StringResource.Attendant);
                    reportViewer1.LocalReport.SetParameters(repAttendantNameText);
                    // A null SelectedStaff or CurrentFirm in the view model raises
                    // NullReferenceException here, which the catch reports as a print failure.
                    ReportParameter repAttendantName = new ReportParameter("Attendant", ((Core.ViewModel.BillViewModel)DataContext).SelectedStaff.StaffCode.ToString());
                    reportViewer1.LocalReport.SetParameters(repAttendantName);

                    ReportParameter repBillNumberText = new ReportParameter("BillNumberText", StringResource.BillNumber);
                    reportViewer1.LocalReport.SetParameters(repBillNumberText);
                    ReportParameter repBillNumber = new ReportParameter("BillNumber", ((Core.ViewModel.BillViewModel)DataContext).BillNumberText);
                    reportViewer1.LocalReport.SetParameters(repBillNumber);

                    ReportParameter repDateText = new ReportParameter("DateText", StringResource.Date);
                    reportViewer1.LocalReport.SetParameters(repDateText);
                    ReportParameter repDate = new ReportParameter("Date", ((Core.ViewModel.BillViewModel)DataContext).BillDateText);
                    reportViewer1.LocalReport.SetParameters(repDate);

                    ReportParameter repGrossTotalText = new ReportParameter("GrossTotalText", StringResource.GrossTotal);
                    reportViewer1.LocalReport.SetParameters(repGrossTotalText);
                    // Totals appear only on the last page of a multi-page bill. For example, with
                    // _totalPages 3, forms for pages 1 and 2 print the Continued text and only
                    // page 3 prints the gross total.
                    if (this._currentPageNumber == this._totalPages)
                    {
                        ReportParameter repGrossTotal = new ReportParameter("GrossTotal", ((Core.ViewModel.BillViewModel)DataContext).GrossTotalText);
                        reportViewer1.LocalReport.SetParameters(repGrossTotal);                           
                    }
                    else
                    {
                        ReportParameter repGrossTotal = new ReportParameter("GrossTotal", StringResource.Continued);
                        reportViewer1.LocalReport.SetParameters(repGrossTotal);                           
                    }

                    ReportParameter repDiscountText = new ReportParameter("DiscountText", StringResource.Discount);
                    reportViewer1.LocalReport.SetParameters(repDiscountText);

                    // Same last-page rule as the gross total, applied to the discount.
                    if (this._currentPageNumber == this._totalPages)
                    {
                        ReportParameter repDiscount = new ReportParameter("Discount", ((Core.ViewModel.BillViewModel)DataContext).DiscountText);
                        reportViewer1.LocalReport.SetParameters(repDiscount);                           
                    }
                    else
                    {
                        ReportParameter repDiscount = new ReportParameter("Discount", StringResource.Continued);
                        reportViewer1.LocalReport.SetParameters(repDiscount);                           
                    }
                    
                    ReportParameter repExtraChargeText = new ReportParameter("ExtraChargeText", StringResource.ExtraCharge);
                    reportViewer1.LocalReport.SetParameters(repExtraChargeText);
                    // Same last-page rule, applied to the extra charge.
                    if (this._currentPageNumber == this._totalPages)
                    {
                        ReportParameter repExtraCharge = new ReportParameter("ExtraCharge", ((Core.ViewModel.BillViewModel)DataContext).ExtraChargeText);
                        reportViewer1.LocalReport.SetParameters(repExtraCharge);                           
                    }
                    else
                    {
                        ReportParameter repExtraCharge = new ReportParameter("ExtraCharge", StringResource.Continued);
                        reportViewer1.LocalReport.SetParameters(repExtraCharge);                           
                    }

                    ReportParameter repRoundOffText = new ReportParameter("RoundOffText", StringResource.RoundOff);
                    reportViewer1.LocalReport.SetParameters(repRoundOffText);
                    if (this._currentPageNumber == this._totalPages)
                    {
                        ReportParameter repRoundOff = new ReportParameter("RoundOff", ((Core.ViewModel.BillViewModel)DataContext).RoundOffText);
                        reportViewer1.LocalReport.SetParameters(repRoundOff);                           
                    }
                    else
                    {
                        ReportParameter repRoundOff = new ReportParameter("RoundOff", StringResource.Continued);
                        reportViewer1.LocalReport.SetParameters(repRoundOff);                           
                    }
                    
                    ReportParameter repNetTotalText = new ReportParameter("NetTotalText", StringResource.NetTotal);
                    reportViewer1.LocalReport.SetParameters(repNetTotalText);

                    // Same last-page rule, applied to the net total.
                    if (this._currentPageNumber == this._totalPages)
                    {
                        ReportParameter repNetTotal = new ReportParameter("NetTotal", ((Core.ViewModel.BillViewModel)DataContext).NetTotalText);
                        reportViewer1.LocalReport.SetParameters(repNetTotal);                           
                    }
                    else
                    {
                        ReportParameter repNetTotal = new ReportParameter("NetTotal", StringResource.Continued);
                        reportViewer1.LocalReport.SetParameters(repNetTotal);                           
                    }
                                 
                    
                    // The first two notes come from the global settings, the same on every bill.
                    ReportParameter repNote1 = new ReportParameter("Note1", GlobalUtilities.GetNote1());
                    reportViewer1.LocalReport.SetParameters(repNote1);
                    ReportParameter repNote2 = new ReportParameter("Note2", GlobalUtilities.GetNote2());
                    reportViewer1.LocalReport.SetParameters(repNote2);

                    // The template parameter Note4 receives the third configured note from the
                    // settings.
                    ReportParameter repNote4 = new ReportParameter("Note4", GlobalUtilities.GetNote3());
                    reportViewer1.LocalReport.SetParameters(repNote4);

                    // The template parameter Note3 receives the notes typed for this particular
                    // bill.
                    ReportParameter repNote3 = new ReportParameter("Note3", ((Core.ViewModel.BillViewModel)DataContext).Notes);
                    reportViewer1.LocalReport.SetParameters(repNote3);

                    ReportParameter repAuthorizedSignatoryText = new ReportParameter("AuthorizedSignatoryText", GlobalUtilities.GetSignatureHeading());
                    reportViewer1.LocalReport.SetParameters(repAuthorizedSignatoryText);

                    // The words line is built as label, colon, space, then either the amount in
                    // words or, on a page before the last, the Continued text.
                    string netTotalInWords = StringResource.NetTotalInWordsText;
                    netTotalInWords = netTotalInWords + GlobalUtilities.Colon;
                    netTotalInWords = netTotalInWords + GlobalUtilities.Space;
                    if (this._currentPageNumber == this._totalPages)
                    {
                        netTotalInWords += ((Core.ViewModel.BillViewModel)DataContext).NetTotalInWords;
                    }
                    else
                    {
                        netTotalInWords += StringResource.Continued;
                    }
                    
                    ReportParameter repNetTotalInWords = new ReportParameter("NetTotalInWords", netTotalInWords);
                    reportViewer1.LocalReport.SetParameters(repNetTotalInWords);
                    
                    
                    // Rendering and printing follow parameter setup; Export must run before Print
                    // because Print reads the page streams that Export fills.
                    reportViewer1.RefreshReport();
                    Export(reportViewer1.LocalReport);
                    Print();
                }
                else
                {
                    // Without a default template there is no .rdlc path, so nothing is rendered
                    // and the user only sees the error.
                    MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_Bill_CanNotPrint, StringResource.Close);
                }
                
            }
            catch (Exception ex)
            {
                // Any failure in binding, rendering or printing, including the exceptions thrown
                // by Print, is reported with its message instead of escaping the Load handler.
                MessageBoxInvoker.Instance.ShowError(StringResource.Error_Print_Bill_CanNotPrint, StringResource.Catch_Details_Heading, ex.Message, StringResource.Close);
            }
            // The form closes in every case, since it is opened only to print and is not meant to
            // stay on screen.
            this.Close();
        }

        #endregion
		#region Events Handler
        
		/// <summary>
		/// Handles the Print event of the reportViewer1 control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Microsoft.Reporting.WinForms.ReportPrintEventArgs"/> instance containing the event data.</param>
		void reportViewer1_Print(object sender, ReportPrintEventArgs e)
		{
		}

        /// <summary>
        /// Handles the Load event of the reportViewer1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void reportViewer1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the Load event of the BillForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void BillForm_Load(object sender, EventArgs e)
        {
            // Window settings are applied before the report is loaded so the title comes from the
            // view model.
            PreLoadingSettings();
            LoadReportParameters();
        }

        #endregion

        #region Printing

        /// <summary>
        /// Holds one in-memory stream per rendered page; Export fills it and PrintPage reads from
        /// it in order.
        /// </summary>
        private IList<Stream> m_streams;
        /// <summary>
        /// Index of the next page to print; Print resets it to zero and each PrintPage call
        /// advances it by one.
        /// </summary>
        private int m_currentPageIndex;

        /// <summary>
        /// Set once by the constructor and only read for the last-page comparisons.
        /// </summary>
        private int _currentPageNumber;
        private int _totalPages;
        /// <summary>
        /// The default of 1 is replaced by the constructor's value before any printing.
        /// </summary>
        private short _copies = 1;
        private readonly StoreAssistantDataSet _storeAssistantDataSet = null;

        /// <summary>
        /// Serves as the stream callback for LocalReport.Render, which calls it once per page. The
        /// name, extension, encoding, MIME type and seek flag are ignored, and each call returns a
        /// fresh MemoryStream.
        /// </summary>
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding,
                           string mimeType, bool willSeek)
        {
            // Each page's stream is added to m_streams, so the list order is the render order of
            // the pages.
            Stream stream = new MemoryStream();
            m_streams.Add(stream);
            return stream;
        }

        // Export the given report as an EMF (Enhanced Metafile) file.
        private void Export(LocalReport report)
        {
            // The page size comes from the default template's details, so the EMF pages match the
            // paper set up later in Print.
            GlobalUtilities.ReportTemplate selectedTemplateDetails = GlobalUtilities.ExtractReportTemplateInformation(GlobalUtilities.GetDefaultBillTemplate());
            // The page width and height are written in inches with all margins zero; the
            // template's left and top offsets are applied later in PrintPage.
            string deviceInfo =
              "<DeviceInfo>" +
              "<OutputFormat>EMF</OutputFormat>" +
              "<PageWidth>" + selectedTemplateDetails.Width + "in</PageWidth>" +
              "<PageHeight>" + selectedTemplateDetails.Height + "in</PageHeight>" +
              "<MarginTop>0</MarginTop>" +
              "<MarginLeft>0</MarginLeft>" +
              "<MarginRight>0</MarginRight>" +
              "<MarginBottom>0</MarginBottom>" +
              "</DeviceInfo>";
            // A new list per Export means pages from any earlier render are never printed again.
            m_streams = new List<Stream>();
            Warning[] warnings;
            // Rendering to "Image" with an EMF OutputFormat yields one metafile per page through
            // CreateStream.
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // The renderer leaves each stream positioned at its end; rewinding to 0 lets PrintPage
            // read each metafile from its start.
            foreach (Stream stream in m_streams)
                stream.Position = 0;
        }

        // Handler for PrintPageEvents
        private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
        {
            // The Metafile is built from the stream of the page now being printed.
            Metafile pageImage = new
               Metafile(m_streams[m_currentPageIndex]);

            GlobalUtilities.ReportTemplate selectedTemplate = GlobalUtilities.ExtractReportTemplateInformation(GlobalUtilities.GetDefaultBillTemplate());

            // Template margins shift the image on the sheet instead of shrinking it, because the
            // rectangle keeps the full page width and height.
            int xAdjust = selectedTemplate.LeftMargin;
            int yAdjust = selectedTemplate.TopMargin;

            // Adjust the printable area.
            Rectangle adjustedRect = new Rectangle(xAdjust, yAdjust,
                ev.PageBounds.Width,
                ev.PageBounds.Height);
            // The area is filled white first so the metafile is drawn over a clean background.
            ev.Graphics.FillRectangle(System.Drawing.Brushes.White, adjustedRect);
            ev.Graphics.DrawImage(pageImage, adjustedRect);
            // Advancing the index before testing makes the print job ask for exactly one call per
            // stream. For example, with 2 streams the first call moves the index to 1 and
            // continues, and the second moves it to 2 and stops.
            m_currentPageIndex++;
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
            
        }

        private void Print()
        {
            // Print depends on Export having produced at least one page; this exception is caught
            // by LoadReportParameters' catch.
            if (m_streams == null || m_streams.Count == 0)
                throw new Exception("Error: no stream to print.");
            System.Drawing.Printing.PrintDocument printDoc = new System.Drawing.Printing.PrintDocument();

            // The printer name comes from settings; if no such printer exists, the IsValid check
            // below stops the job.
            printDoc.DefaultPageSettings.PrinterSettings.PrinterName = GlobalUtilities.GetDefaultBillPrinterName();
            GlobalUtilities.ReportTemplate selectedTemplate = GlobalUtilities.ExtractReportTemplateInformation(GlobalUtilities.GetDefaultBillTemplate());

            // PaperSize is measured in hundredths of an inch, so inches are multiplied by 100 and
            // truncated. For example, a width of 8.5 gives 850, and a width of 8.255 gives 825.
            int selectedTemplateWidth = (int)(selectedTemplate.Width * 100);
            int selectedTemplateHeight = (int)(selectedTemplate.Height * 100);

            System.Drawing.Printing.PaperSize preferredPaperSize = new System.Drawing.Printing.PaperSize(selectedTemplate.Type, selectedTemplateWidth, selectedTemplateHeight);

            printDoc.DefaultPageSettings.PaperSize = preferredPaperSize;
            // The printer produces the copies itself, so the pages are drawn only once per job.
            printDoc.DefaultPageSettings.PrinterSettings.Copies = _copies;

            // Orientation follows the template so the page matches how the EMF pages were laid
            // out.
            if (selectedTemplate.PageOrientation == GlobalUtilities.PageOrientation.Landscape)
            {
                printDoc.DefaultPageSettings.Landscape = true;
            }
            else
            {
                printDoc.DefaultPageSettings.Landscape = false;
            }

            // The check runs after the printer name is set, so it tests the printer that was
            // chosen, not the system default.
            if (!printDoc.PrinterSettings.IsValid)
            {
                throw new Exception("Error: cannot find the default printer.");
            }
          
            // PrintPage is attached just before printing and draws one stored page each time the
            // job asks for a page.
            printDoc.PrintPage += PrintPage;
            // Resetting to zero makes printing start at the first rendered page.
            m_currentPageIndex = 0;
            printDoc.Print();
        }

        #endregion
    }
}
