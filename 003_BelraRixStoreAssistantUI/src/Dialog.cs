/*
 * Shows modal message boxes owned by the application's main window and titled with the application
 * name. Each method builds a box of the requested type, sets its owner and title, passes the texts
 * through SetData and waits in ShowDialog until the box closes. Error and information boxes return
 * the nullable result of ShowDialog. Confirmation boxes instead get a DialogResultHandler as their
 * DataContext before they are shown. After the box closes, the handler's ClickedButton is mapped
 * to a MessageBoxResult: Button1 gives Yes, Button2 gives No and any other value gives None.
 */
namespace BelraRix.StoreAssistant.UI
{
    using System.Windows;
    using BelraRix.StoreAssistant.Core.Properties;
    using BelraRix.StoreAssistant.Core.Tool;
    using BelraRix.StoreAssistant.UI.View;
    using BelraRix.StoreAssistant.UI.ViewModel;

    /// <summary>
    /// This class contains all methods related to either show error or confirmation dialog.
    /// </summary>
    public class Dialog
    {
        /// <summary>
        /// Button values read from a DialogResultHandler after a confirmation box closes. Only
        /// Button1 and Button2 map to an answer; DefualtCloseButton and Button3 both give None.
        /// </summary>
        public enum ClickedButton { DefualtCloseButton, Button1, Button2, Button3 };

        /// <summary>
        /// Detailed error box that shows a heading and a details heading above the details, with
        /// one button labelled buttonText.
        /// </summary>
        public static bool? ShowError(string heading, string detailsHeading, string details, string buttonText)
        {
            var dw = new SingleButtonDetailedMessageBox(CustomMessageBoxHelper.MessageBoxType.Error);
            // A window with an owner stays above that owner while it is open.
            dw.Owner = Application.Current.MainWindow;
            dw.Title = StringResource.ApplicationName;
            dw.SetData(heading, detailsHeading, details, buttonText);
            return dw.ShowDialog();
        }

        /// <summary>
        /// The show error.
        /// </summary>
        /// <param name="details">
        /// The details.
        /// </param>
        /// <param name="buttonText">
        /// The button text.
        /// </param>
        /// <returns>
        /// The <see cref="bool?"/>.
        /// </returns>
        public static bool? ShowError(string details, string buttonText)
        {
            var dw = new SingleButtonMessageBox(CustomMessageBoxHelper.MessageBoxType.Error);
            dw.Owner = Application.Current.MainWindow;
            dw.Title = StringResource.ApplicationName;
            dw.SetData(details, buttonText);
            return dw.ShowDialog();
        }

        /// <summary>
        /// The show information.
        /// </summary>
        /// <param name="details">
        /// The details.
        /// </param>
        /// <param name="buttonText">
        /// The button text.
        /// </param>
        public static bool? ShowInformation(string details, string buttonText)
        {
            var dw = new SingleButtonMessageBox(CustomMessageBoxHelper.MessageBoxType.Information);
            dw.Owner = Application.Current.MainWindow;
            dw.Title = StringResource.ApplicationName;
            dw.SetData(details, buttonText);
            return dw.ShowDialog();
        }

        /// <summary>
        /// The show confirmation.
        /// </summary>
        /// <param name="details">
        /// The details.
        /// </param>
        /// <param name="button1Text">
        /// The button 1 text.
        /// </param>
        /// <param name="button2Text">
        /// The button 2 text.
        /// </param>
        /// <returns>
        /// The <see cref="CustomMessageBoxHelper.MessageBoxResult"/>.
        /// </returns>
        public static CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(
            string details, 
            string button1Text, 
            string button2Text)
        {
            // The handler has to be the DataContext before ShowDialog so that it is in place while
            // the box is open. The pressed button is read from it afterwards.
            var drh = new DialogResultHandler();
            var dw = new DoubleButtonMessageBox(CustomMessageBoxHelper.MessageBoxType.Confirmation);

            dw.DataContext = drh;
            dw.Owner = Application.Current.MainWindow;
            dw.Title = StringResource.ApplicationName;
            dw.SetData(details, button1Text, button2Text);

            // The bool? returned here is dropped, and the answer comes from the handler instead.
            // For example, a handler holding Button2 makes this method return No.
            dw.ShowDialog();

            switch (drh.ClickedButton)
            {
                case ClickedButton.Button1:
                    return CustomMessageBoxHelper.MessageBoxResult.Yes;
                case ClickedButton.Button2:
                    return CustomMessageBoxHelper.MessageBoxResult.No;
                default:
                    return CustomMessageBoxHelper.MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Detailed version of the confirmation above. It uses the same handler, display and result
        /// mapping, and adds a heading and a details heading.
        /// </summary>
        public static CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(
            string heading,
            string detailsHeading,
            string details,
            string button1Text,
            string button2Text)
        {
            var drh = new DialogResultHandler();
            var dw = new DoubleButtonDetailedMessageBox(CustomMessageBoxHelper.MessageBoxType.Confirmation);

            dw.DataContext = drh;
            dw.Owner = Application.Current.MainWindow;
            dw.Title = StringResource.ApplicationName;
            dw.SetData(heading,detailsHeading, details, button1Text, button2Text);

            dw.ShowDialog();

            switch (drh.ClickedButton)
            {
                case ClickedButton.Button1:
                    return CustomMessageBoxHelper.MessageBoxResult.Yes;
                case ClickedButton.Button2:
                    return CustomMessageBoxHelper.MessageBoxResult.No;
                default:
                    return CustomMessageBoxHelper.MessageBoxResult.None;
            }
        }

    }
}
