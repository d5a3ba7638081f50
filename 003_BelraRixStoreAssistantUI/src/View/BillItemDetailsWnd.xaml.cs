/*
 * Shows a fixed-size dialog whose grid lists the variety distribution rows of the
 * BillItemDetailViewModel held in DataContext. Each variety feature gets one text column, and a
 * quantity column comes last. The columns are rebuilt each time the lot combo box changes
 * selection. The DataContext must already hold that view model by then, or ViewModel() returns
 * null and the rebuild throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelraRix.StoreAssistant.Core.Model;
using BelraRix.StoreAssistant.Core.ViewModel;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for BillItemDetailsWnd.xaml
    /// </summary>
    public partial class BillItemDetailsWnd
    {
        public BillItemDetailsWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The as cast returns null when DataContext is missing or of another type, rather than
        /// throwing.
        /// </summary>
        private BillItemDetailViewModel ViewModel()
        {
            return DataContext as BillItemDetailViewModel;
        }

        /// <summary>
        /// Rebuilds every column from the current feature list: each feature's column shows the
        /// row's value of that feature. A null feature list leaves the grid with no columns at all,
        /// not even quantity.
        /// </summary>
        private void UpdateColumnStructure()
        {
            // Columns are cleared first so that repeated lot changes do not stack duplicate
            // columns.
            varietyDistributionDataGrid.Columns.Clear();
            var varityFeatureList = ViewModel().GetVarietyFeatureList();
            varietyDistributionDataGrid.ItemsSource = ViewModel().VarietyDistributionList;
            if (varityFeatureList != null)
            {
                for (int i = 0; i < varityFeatureList.Count; i++)
                {
                    var column = new DataGridTextColumn();
                    column.Header = varityFeatureList[i].VarietyFeatureName;
                    // When the view model's list is null, the feature column still gets its header
                    // but no binding, so its cells stay empty.
                    if (varietyDistributionDataGrid.ItemsSource != null)
                    {
                        // The binding path indexes each row by feature id. For example, id 3
                        // yields "[3].VarietyValueName", which reads the VarietyValueName of that
                        // row's entry for feature 3.
                        column.Binding = new System.Windows.Data.Binding("[" + varityFeatureList[i].VarietyFeatureId + "].VarietyValueName");
                    }

                    varietyDistributionDataGrid.Columns.Add(column);
                }

                var column2 = new DataGridTextColumn();
                column2.Header = "Quantity in stock";
                column2.Binding = new System.Windows.Data.Binding("QuantityInStock");
                varietyDistributionDataGrid.Columns.Add(column2);
            }
            varietyDistributionDataGrid.UpdateLayout();
        }

        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        
        }

        private void cmbLot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every lot change rebuilds the whole grid, since the feature set can differ from one
            // lot to the next.
            UpdateColumnStructure();
        }
    }
}
