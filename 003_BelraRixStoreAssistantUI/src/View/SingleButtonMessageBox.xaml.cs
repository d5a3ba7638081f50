/*
 * Shows a single-button message window. The constructor picks a notification icon from the message
 * type, then fixes the window chrome. The caller fills in the message and the button label through
 * SetData, and clicking the button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.UI.Properties;

namespace BelraRix.StoreAssistant.UI.View
{
    /// <summary>
    /// Interaction logic for SingleButtonMessageBox.xaml
    /// </summary>
    public partial class SingleButtonMessageBox : Window
    {
        #region Init
        public SingleButtonMessageBox(CustomMessageBoxHelper.MessageBoxType messageBoxType)
        {
            InitializeComponent();
            switch (messageBoxType)
            {
                case CustomMessageBoxHelper.MessageBoxType.Error: imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxError);
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Information: imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxInformation);
                    break;
                case CustomMessageBoxHelper.MessageBoxType.Confirmation: imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxConfirmation);
                    break;
                // Any type not matched above falls back to the error icon, so the image is never
                // left unset.
                default: imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxError);
                    break;
            }
            PreLoadingSettings();
        }
        /// <summary>
        /// Call after construction. A later call replaces both the message and the button label,
        /// because Reset clears them first.
        /// </summary>
        public void SetData(string details, String buttonText)
        {
            Reset();
            txtDetails.Text = details;
            btn1.Content = buttonText;
        }
        void Reset()
        {
            txtDetails.Text = "";
            btn1.Content = "";
        }
        void PreLoadingSettings()
        {
            WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            // CenterOwner can only centre on an owner window if the caller sets Owner before
            // showing.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
        #endregion

        #region Event Handlers

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            // No result value is recorded before closing.
            Close();
        }
        #endregion

        #region Event publisher

        #endregion

        #region Functions


        #endregion
    }
}
