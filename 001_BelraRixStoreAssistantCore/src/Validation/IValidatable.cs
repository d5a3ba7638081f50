using System;

namespace BelraRix.StoreAssistant.Core.Validation
{
    /// <summary>
    /// An interface, used with ViewModel, extending this interface consists the validation
    /// logic, whereas it is used as a dependency by the ViewModel
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Gets the error for validation.
        /// </summary>
        /// <value>The error.</value>
        String Error { get; }
    }
}
