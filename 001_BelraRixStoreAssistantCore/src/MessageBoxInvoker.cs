using System;

using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.Tool;

namespace BelraRix.StoreAssistant.Core
{
    /// <summary>
    /// Shows the program's message boxes. Each call is handed to the dialog of the same shape in
    /// the navigation actions that the program's start gave to Core.
    /// </summary>
    public class MessageBoxInvoker
    {
        #region Statics
        private static readonly MessageBoxInvoker _instance = new MessageBoxInvoker();

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static MessageBoxInvoker Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Properties
        private INavigationActions NavigationActions
        {
            get { return CoreController.Instance.NavigationActions; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows an error with a heading and the details under their own heading.
        /// </summary>
        public bool? ShowError(string message, string ShortMessage, string Detail, string CloseButtonText)
        {
            return NavigationActions.ShowError(message, ShortMessage, Detail, CloseButtonText);
        }

        /// <summary>
        /// Shows a plain error message.
        /// </summary>
        public bool? ShowError(string details, string buttonText)
        {
            return NavigationActions.ShowError(details, buttonText);
        }

        /// <summary>
        /// Shows a plain information message.
        /// </summary>
        public bool? ShowInformation(string details, string buttonText)
        {
            return NavigationActions.ShowInformation(details, buttonText);
        }

        /// <summary>
        /// Asks the user to confirm; the answer is Yes or No.
        /// </summary>
        /// <param name="heading">The question.</param>
        /// <param name="detailsHeading">The heading of the details.</param>
        /// <param name="details">What the question is about.</param>
        public CustomMessageBoxHelper.MessageBoxResult ShowConfirmation(string heading, string detailsHeading, string details)
        {
            return NavigationActions.ShowConfirmation(heading, detailsHeading, details, StringResource.Yes, StringResource.No);
        }
        #endregion
    }
}
