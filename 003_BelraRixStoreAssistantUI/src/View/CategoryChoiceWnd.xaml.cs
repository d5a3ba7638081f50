/*
 * Modal tool-window dialog for choosing a category from a tree. A tree selection pushes the chosen
 * category into the CategoryChoiceViewModel held in DataContext, and either confirm button closes
 * the dialog with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for CategoryChoiceWnd.xaml
    /// </summary>
    public partial class CategoryChoiceWnd : Window
    {
        public CategoryChoiceWnd()
        {
            InitializeComponent();
            PreLoadingSettings();
        }

        private void PreLoadingSettings()
        {
            // These are set after InitializeComponent, so they override any matching values in the
            // XAML.
            this.WindowStyle = System.Windows.WindowStyle.ToolWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        public void UseSelected(object sender, RoutedEventArgs e)
        {   
        }

        CategoryChoiceViewModel ViewModel()
        {
            return this.DataContext as CategoryChoiceViewModel;
        }

        private void categoryListTreeView_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the TreeViewItem that raised the routed Selected event. The cast
            // on the next lines expects a TreeViewItem whose Header is a
            // CategoryViewModelForTreeView.
            this.categoryListTreeView.Tag = e.OriginalSource;
            if (categoryListTreeView.SelectedItem != null)
            {
                var s = (categoryListTreeView.Tag as TreeViewItem).Header as CategoryViewModelForTreeView;
                this.ViewModel().SelectedCategory = s.Category;
            }
        }

        private void btnOk_Copy1_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        private void btnOk_Copy_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
