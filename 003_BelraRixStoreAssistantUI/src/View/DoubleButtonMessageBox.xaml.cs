/*
 * Two-button dialog window. The constructor picks an icon from the message type and fixes the
 * window chrome. SetData fills the message and the button captions. Each button click writes which
 * button was pressed into the DialogResultHandler held as DataContext and then closes the window,
 * so the choice can be read from that object afterwards. DataContext must therefore be a
 * DialogResultHandler before either button is clicked.
 */
namespace BelraRix.StoreAssistant.UI.View
{
    using System.Windows;
    using System.Windows.Controls;
    using BelraRix.StoreAssistant.Core.Tool;
    using BelraRix.StoreAssistant.UI.Properties;
    using BelraRix.StoreAssistant.UI.ViewModel;

    /// <summary>
    /// Interaction logic for DoubleButtonMessageBox.xaml
    /// </summary>
    public partial class DoubleButtonMessageBox : Window
    {
        public DoubleButtonMessageBox(CustomMessageBoxHelper.MessageBoxType messageBoxType)
        {
            InitializeComponent();            

            switch (messageBoxType)
            {
                case CustomMessageBoxHelper.MessageBoxType.Error:
                    imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxError);
                    break;

                case CustomMessageBoxHelper.MessageBoxType.Information:
                    imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxInformation);
                    break;

                case CustomMessageBoxHelper.MessageBoxType.Confirmation:
                    imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxConfirmation);
                    break;

                // Any message type not listed above falls back to the error icon.
                default:
                    imgNotification.Source = BitmapLoader.LoadBitmap(ImageResource.MessageBoxError);
                    break;
            }

            // Runs after InitializeComponent, so these code-set window properties override any
            // values the XAML gives.
            PreLoadingSettings();
        }        

        public void SetData(string details, string button1Text, string button2Text)
        {
            Reset();

            txtDetails.Text = details;
            btn1.Content = button1Text;
            btn2.Content = button2Text;
        }

        private void Reset()
        {
            txtDetails.Text = "";
            btn1.Content = "";
            btn2.Content = "";
        }

        private void PreLoadingSettings()
        {
            this.WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            // Centers only when the caller sets Owner before showing the window.
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Both click handlers cast DataContext directly: an unset DataContext throws
        /// NullReferenceException, and one of another type throws InvalidCastException.
        /// </summary>
        private void btn2_Click(object sender, RoutedEventArgs e)
        {
            ((DialogResultHandler)this.DataContext).ClickedButton = Dialog.ClickedButton.Button2;
            // The choice is stored before closing, so it is already set when Closing or Closed
            // handlers run.
            this.Close();
        }

        private void btn1_Click(object sender, RoutedEventArgs e)
        {
            ((DialogResultHandler)this.DataContext).ClickedButton = Dialog.ClickedButton.Button1;
            this.Close();
        }        
    }
}
