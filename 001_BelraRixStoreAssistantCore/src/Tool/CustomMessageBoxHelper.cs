namespace BelraRix.StoreAssistant.Core.Tool
{
    public class CustomMessageBoxHelper
    {
        /// <summary>
        /// Shadows the WPF MessageBoxResult within this class and adds a Close result.
        /// </summary>
        public enum MessageBoxResult { Yes, No, Ok, Cancel, Close };

        public enum MessageBoxType { ErrorDialog, InformationDialog, ConfirmDialog };
    }
}
