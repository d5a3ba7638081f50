/*
 * Holds two nested enums naming the results and kinds of a custom message box.
 */
namespace BelraRix.StoreAssistant.Core.Tool
{
    public class CustomMessageBoxHelper
    {
        public enum MessageBoxResult { Yes, No, Ok, Cancel, Close, None };

        public enum MessageBoxType { Error, Information, Confirmation };
    }
}
