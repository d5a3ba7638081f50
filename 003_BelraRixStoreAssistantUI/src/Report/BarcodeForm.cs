using System;
using System.Windows.Forms;

using BelraRix.StoreAssistant.Core.Report.DataSet;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.Report
{
    /// <summary>
    /// The barcode report. Nothing opens it (INavigationActions.ShowBarcodeReport is never called):
    /// barcode labels are printed by TempBarcodePrintWnd. No barcode template and no barcode table
    /// exist, so the form keeps what it is given and shows an empty viewer.
    /// </summary>
    public partial class BarcodeForm : Form
    {
        #region Member Variables

        private readonly StoreAssistantDataSet _storeAssistantDataSet;

        private readonly short _barcodeQuantity;

        #endregion Member Variables

        #region Public Properties

        /// <summary>
        /// Must hold the WorkspaceViewModel that asked for the report before the form is shown.
        /// </summary>
        public object DataContext { get; set; }

        #endregion Public Properties

        public BarcodeForm(ref StoreAssistantDataSet storeAssistantDataSet, short barcodeQuantity)
        {
            if (storeAssistantDataSet == null)
            {
                throw new ArgumentNullException("storeAssistantDataSet");
            }

            _storeAssistantDataSet = storeAssistantDataSet;
            _barcodeQuantity = barcodeQuantity;
            InitializeComponent();
        }

        /// <summary>
        /// The title comes from the view model, replacing the designer's placeholder text.
        /// </summary>
        private void PreLoadingSettings()
        {
            this.Text = ((WorkspaceViewModel)this.DataContext).TitleName;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        private void BarcodeForm_Load(object sender, EventArgs e)
        {
            this.PreLoadingSettings();
        }
    }
}
