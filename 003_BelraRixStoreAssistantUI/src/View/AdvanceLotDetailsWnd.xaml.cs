using System.Windows;
using System.Windows.Controls.Primitives;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for AdvanceLotDetailsWnd.xaml
    /// </summary>
    public partial class AdvanceLotDetailsWnd : Window
    {
        #region Public Constructors and Destructors

        /// <summary>
        /// PreLoadingSettings runs after InitializeComponent so its window settings take precedence
        /// over XAML values.
        /// </summary>
        public AdvanceLotDetailsWnd()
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
            // CenterOwner needs Owner set before showing. Otherwise the window falls back to
            // manual placement.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }


        #endregion
        private void rbIsHiddenYes_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void rbIsHiddenNo_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The window shares the lot's view model, whose CloseCommand would close the lot details
        /// too, so it closes itself; the choice is dropped.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hands the choice to the lot's view model, which stores it with the lot, and closes only
        /// this window.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            rbIsHiddenYes.GetBindingExpression(ToggleButton.IsCheckedProperty).UpdateSource();
            this.Close();
        }
    }
}
