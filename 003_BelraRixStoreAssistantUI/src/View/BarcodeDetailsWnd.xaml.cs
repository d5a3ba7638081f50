/*
 * Window that lists barcodes in a grid whose columns are generated from the view model's variety
 * features. Every DataContext change rebuilds the columns and the item source. Each row header
 * shows its row number, starting at 1. Setup makes the window non-resizable, centres it on its
 * owner and keeps it out of the taskbar.
 */
using System.Windows;
using System.Windows.Controls;

using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for BarcodeDetailsWnd.xaml
    /// </summary>
    public partial class BarcodeDetailsWnd : Window
    {
        #region Public Constructors and Destructors

        public BarcodeDetailsWnd()
        {
            this.InitializeComponent();
           
            this.PreLoadingSettings();
        }

        #endregion

        #region Private Methods

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        #endregion

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private BarcodeListViewModel ViewModel()
        {
            // Gives null when the DataContext is unset or is not a BarcodeListViewModel, and
            // UpdateColumnStructure checks for that before using it.
            return this.DataContext as BarcodeListViewModel;
        }

        /// <summary>
        /// Rebuilds every column from the item's variety features: each feature's column shows the
        /// barcode's value of that feature, and the last column the number of labels to print.
        /// With no view model (the DataContext cleared) the grid is left empty.
        /// </summary>
        private void UpdateColumnStructure()
        {
            // The columns are cleared first so that repeated DataContext changes do not pile up
            // columns left from earlier items.
            barcodeDetailsDataGrid.Columns.Clear();
            if (ViewModel() == null)
            {
                barcodeDetailsDataGrid.ItemsSource = null;
                return;
            }
            var varityFeatureList = ViewModel().GetVarietyFeatureList();
            barcodeDetailsDataGrid.ItemsSource = ViewModel().BarcodeList;
            if (varityFeatureList != null)
            {
                for (int i = 0; i < varityFeatureList.Count; i++)
                {
                    var column = new DataGridTextColumn();
                    column.Header = varityFeatureList[i].VarietyFeatureName;
                    column.IsReadOnly = true;
                    // Each column indexes VarietyDistribution by feature id. For example, a
                    // feature with id 7 binds to VarietyDistribution[7].VarietyValueName.
                    column.Binding = new System.Windows.Data.Binding("VarietyDistribution[" + varityFeatureList[i].VarietyFeatureId + "].VarietyValueName");
                    barcodeDetailsDataGrid.Columns.Add(column);
                }

                // This column is added only when a feature list exists. If the list is null, the
                // rows are still bound but no columns are added here.
                var quantityColumn = new DataGridTextColumn();
                quantityColumn.Header = Core.Properties.StringResource.Quantity;
                // The quantity column is editable, and PropertyChanged writes each change to
                // BarcodeQuantity straight away rather than waiting until the edit is committed.
                quantityColumn.Binding = new System.Windows.Data.Binding("BarcodeQuantity") { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged };
                barcodeDetailsDataGrid.Columns.Add(quantityColumn);
            }
            barcodeDetailsDataGrid.UpdateLayout();
        }

        private void barcodeDetailsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void barcodeDetailsDataGrid_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {

        }

        private void mainWnd_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateColumnStructure();
        }

        private void barcodeDetailsDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
