using System.Windows;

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

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
