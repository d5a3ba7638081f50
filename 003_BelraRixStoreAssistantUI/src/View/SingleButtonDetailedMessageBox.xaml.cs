/*
 * Shows a one-button message dialog. The constructor picks an icon from the message type, and
 * SetData fills the heading, details heading, details text and button caption. Clicking the button
 * closes the window. Callers construct the dialog, call SetData, then show it. Until SetData runs,
 * the labels keep whatever the XAML gives them.
 */
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for SingleButtonDetailedMessageBox.xaml
    /// </summary>
    public partial class SingleButtonDetailedMessageBox
    {
        public SingleButtonDetailedMessageBox(CustomMessageBoxHelper.MessageBoxType messageBoxType)
        {
            InitializeComponent();
            // Error, Information and Confirmation each load their own image. Any other value falls
            // back to the error icon.
            switch (messageBoxType)
            {
                case CustomMessageBoxHelper.MessageBoxType.Error:
                    imgNotification.Source = BitmapLoader.LoadBitmap(UI.Properties.ImageResource.MessageBoxError);
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Information:
                    imgNotification.Source = BitmapLoader.LoadBitmap(UI.Properties.ImageResource.MessageBoxInformation);
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Confirmation:
                    imgNotification.Source = BitmapLoader.LoadBitmap(UI.Properties.ImageResource.MessageBoxConfirmation);
                    break;
                default:
                    imgNotification.Source = BitmapLoader.LoadBitmap(UI.Properties.ImageResource.MessageBoxError);
                    break;
            }

            PreLoadingSettings();
        }

        public void SetData(string heading, string detailsHeading, string details, string buttonText)
        {
            // All four fields are blanked first and then set from the arguments. A null argument
            // therefore leaves its field null.
            Reset();
            lblHeading.Content = heading;
            lblDetailsHeading.Content = detailsHeading;
            txtdetails.Text = details;
            btn1.Content = buttonText;
        }

        private void Reset()
        {
            lblHeading.Content = "";
            lblDetailsHeading.Content = "";
            txtdetails.Text = "";
            btn1.Content = "";
        }

        private void PreLoadingSettings()
        {
            WindowStyle = WindowStyle.ThreeDBorderWindow;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The button only closes the window and sets no result, so the caller learns of the click
        /// only when the dialog closes.
        /// </summary>
        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
