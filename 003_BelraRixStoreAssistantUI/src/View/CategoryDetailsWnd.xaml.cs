/*
 * Code-behind for a WPF category details dialog. After the XAML is loaded, the constructor makes
 * the window a fixed-size, bordered dialog centered on its owner and hidden from the taskbar.
 * ViewModel reads the bound CategoryViewModel from DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelraRix.StoreAssistant.Core.ViewModel;
using BelraRix.StoreAssistant.Core;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for CategoryDetailsWnd.xaml
    /// </summary>
    public partial class CategoryDetailsWnd
    {
        #region Constructors

        public CategoryDetailsWnd()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so these values override any set in the XAML;
            // CenterOwner only centers the window when the caller has set Owner.
            PreLoadingSettings();
        }

        #endregion

        #region Methods

        private void PreLoadingSettings()
        {
            this.WindowStyle = WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        #endregion

        #region EventHandlers

        private void TextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tbxParentCategory_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
        #region Space-Region

        private CategoryViewModel ViewModel()
        {
            // Uses "as", so it returns null rather than throwing when DataContext is unset or
            // holds another type.
            return this.DataContext as CategoryViewModel;
        }

        #endregion

        #region Event Handlers

        private void taxableYesRB_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        private void taxableNoRB_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        #endregion
    }
}
