/*
 * Code-behind for a category picker dialog. The constructor fixes the window's border, size and
 * placement. When a node in the category tree is selected, the category behind it is passed to the
 * CategoryListViewModel in DataContext as SelectedCategory.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for CategoryListWnd.xaml
    /// </summary>
    public partial class CategoryListWnd : Window
    {
        public CategoryListWnd()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so these values override any set in the XAML.
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        private void mainWnd_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns null when DataContext is empty or is not a CategoryListViewModel.
        /// </summary>
        private CategoryListViewModel ViewModel() { return this.DataContext as CategoryListViewModel; }

        private void categoryListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void categoryListTreeView_Selected(object sender, RoutedEventArgs e)
        {
            // Selected bubbles up from the TreeViewItem, so OriginalSource is the item just
            // selected, and Tag keeps it.
            this.categoryListTreeView.Tag = e.OriginalSource;

            if (this.categoryListTreeView.SelectedItem != null)
            {
                TreeViewItem selectedTreeViewItem = this.categoryListTreeView.Tag as TreeViewItem;
                CategoryViewModelForTreeView categoryVM = selectedTreeViewItem.Header as CategoryViewModelForTreeView;
                
                // Only headers holding a CategoryViewModelForTreeView change the selection. Any
                // other header leaves SelectedCategory as it was.
                if (categoryVM!=null)
                {
                    this.ViewModel().SelectedCategory = categoryVM.Category;
                }
            }
        }
    }
}
