/*
 * Shows an error box titled from fixed string resources, containing the exception's own message
 * and a Close button label.
 */
using System;

namespace BelraRix.StoreAssistant.Core.BLL
{
    /// <summary>
    /// Extend the functionalities of standard Exception class.
    /// </summary>
    public static class ExceptionExtension
    {
        public static void ReportException(this Exception exception, string errorMessage)
        {
            MessageBoxInvoker.Instance.ShowError(Properties.StringResource.Error_Invalid_Operation, Properties.StringResource.Error_Details, exception.Message, Properties.StringResource.Close);
        }
    }
}
