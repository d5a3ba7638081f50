/*
 * A modal two-button dialog with a heading, a details section and an icon chosen by message type.
 * The caller creates it with a type, fills the texts through SetData, and sets a
 * DialogResultHandler as DataContext. Each button writes its choice into that handler and then
 * closes the window, so the caller can read the result after the dialog returns. DataContext must
 * be that handler before a button is pressed, or the cast in the click handlers throws.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.UI.Properties;
using BelraRix.StoreAssistant.UI.ViewModel;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for DoubleButtonDetailedMessageBox.xaml
    /// </summary>
    public partial class DoubleButtonDetailedMessageBox : Window
    {

        public DoubleButtonDetailedMessageBox(CustomMessageBoxHelper.MessageBoxType messageBoxType)
        {
            InitializeComponent();
            // The icon is fixed here and is not changed by SetData, so the type given at
            // construction decides it for the window's lifetime.
            switch (messageBoxType)
            {
                case CustomMessageBoxHelper.MessageBoxType.Error:
                    imgNotification.Source = ImageResource.MessageBoxError.LoadBitmap();
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Information:
                    imgNotification.Source = ImageResource.MessageBoxInformation.LoadBitmap();
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Confirmation:
                    imgNotification.Source = ImageResource.MessageBoxConfirmation.LoadBitmap();
                    break;
                // Any value not handled above gets the same icon as Error.
                default:
                    imgNotification.Source = ImageResource.MessageBoxError.LoadBitmap();
                    break;

            }
            PreLoadingSettings();

        }
        /// <summary>
        /// Can be called more than once on the same window, and each call replaces all five texts
        /// together.
        /// </summary>
        public void SetData(string heading,string detailsHeading,string details,string button1Text,string button2Text)
        {
            Reset();
            lblHeading.Content = heading;
            lblDetailsHeading.Content = detailsHeading;            
            txtdetails.Text = details;
            btn1.Content = button1Text;
            btn2.Content = button2Text;
        }
        private void Reset()
        {
            lblHeading.Content = "";
            lblDetailsHeading.Content = "";            
            txtdetails.Text = "" ;
            btn1.Content = "";
            btn2.Content = "";
        }


        /// <summary>
        /// Runs after InitializeComponent, so these values override any set for the same properties
        /// in the XAML. CenterOwner only centres the window when Owner has been assigned before it
        /// is shown.
        /// </summary>
        private void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// ClickedButton is set before Close so the choice is already stored when ShowDialog
        /// returns to the caller.
        /// </summary>
        private void btn1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((DialogResultHandler)DataContext).ClickedButton = Dialog.ClickedButton.Button1;            
            Close();

            
        }

        /// <summary>
        /// Matches btn1_Click but records Button2, which lets the caller tell the two choices
        /// apart.
        /// </summary>
        private void btn2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((DialogResultHandler)DataContext).ClickedButton = Dialog.ClickedButton.Button2;            
            Close();
        }

    }
}
