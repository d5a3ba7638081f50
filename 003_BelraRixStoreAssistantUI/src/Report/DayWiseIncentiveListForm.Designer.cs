#region <<USING DIRECTIVES>>
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelraRix.StoreAssistant.Core.Report.DataSet;
#endregion

namespace BelraRix.StoreAssistant.UI.Report
{
    partial class DayWiseIncentiveListForm
    {
        #region <<PRIVATE DATA MEMBERS>>

        private IContainer components;        

        #endregion

        #region <<PROTECTED METHODS>>

        /// <summary>
        /// method releases the resources used by the form
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;

        #region <<WINDOWS FORM DESIGNER GENERATED CODE>>

        private void InitializeComponent()
        {
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();            

            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(984, 662);
            this.reportViewer1.TabIndex = 0;
            this.reportViewer1.Load += new System.EventHandler(this.reportViewer1_Load); 
           
            // 
            // DayWiseIncentiveListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(984, 662);
            this.Controls.Add(this.reportViewer1);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "DayWiseIncentiveListForm";
            this.Text = "BillListReportForm";
            this.Load += new System.EventHandler(this.DayWiseIncentiveListForm_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
