/*
 * Code-behind for a fixed-size details window that opens centered over its owner and stays off the
 * taskbar. Its main job is to let the variety feature grid be edited or not. Each time the
 * DataContext changes, a handler reads CanSelectVarietyValue from the
 * ItemVarietyDistributionViewModel and sets the grid's IsReadOnly to the opposite value.
 */
using System.Windows;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for ItemVarietyDistributionDetailsWnd
    /// </summary>
    public partial class ItemVarietyDistributionDetailsWnd : Window
    {
        #region Constructor/Destructor Region
        public ItemVarietyDistributionDetailsWnd()
        {
            InitializeComponent();

            // Applied after InitializeComponent so these values follow any the markup sets.
            this.PreLoadingSettings();
        }
        #endregion

        #region Form Event Handlers
        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
           

        }
        #endregion

        #region Private Methods
        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        #endregion
     
        private ItemVarietyDistributionViewModel ViewModel()
        {
            // Returns null instead of throwing when the DataContext is not an
            // ItemVarietyDistributionViewModel.
            return (this.DataContext as ItemVarietyDistributionViewModel);
        }

        private void lotDistributionListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            

        }

        /// <summary>
        /// Fires each time the DataContext is assigned or replaced, so the grid's editability
        /// tracks the current view model and is not fixed at load.
        /// </summary>
        private void mainWnd_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For example, CanSelectVarietyValue true sets IsReadOnly false and cells can be
            // edited; false makes the grid read-only.
            if(this.ViewModel().CanSelectVarietyValue)
            {
                varietyFeatureDistributionDataGrid.IsReadOnly = false;
            }
            else
            {
                varietyFeatureDistributionDataGrid.IsReadOnly = true;
            }
            
        }

        private void mainWnd_Loaded_1(object sender, RoutedEventArgs e)
        {
            
        }

        private void varietyFeatureDistributionDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
        }
    }
}
