using System;
using System.Collections.Generic;

using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Base class for models and filters: validation of single properties and of the whole
    /// object, and the shared length and value checks.
    /// </summary>
    public abstract class ModelBase
    {
        #region Validation

        /// <summary>
        /// Checks whether this object is valid. The base holds no rules.
        /// </summary>
        /// <param name="errors">List in which error messages are to be added.</param>
        public virtual bool IsValid(ref List<string> errors)
        {
            return true;
        }

        /// <summary>
        /// Gets the validation error of one property, or null when it is valid. The base holds no
        /// rules.
        /// </summary>
        protected virtual string GetValidationError(string propertyName)
        {
            return null;
        }

        /// <summary>
        /// Checks that a text length lies within the given bounds.
        /// </summary>
        /// <param name="propertyName">Name of the field, as shown to the user.</param>
        /// <returns>Null when the length is within bounds, else the error message.</returns>
        protected string ValidateLength(string propertyName, int length, int minLength, int maxLength)
        {
            if (length < minLength || length > maxLength)
            {
                return String.Format(StringResource.Error_Validation_LengthOutOfRange, propertyName, minLength, maxLength);
            }

            return null;
        }

        /// <summary>
        /// Checks that a value lies within the given bounds; a null bound is not checked.
        /// </summary>
        /// <param name="propertyName">Name of the field, as shown to the user.</param>
        /// <returns>Null when the value is within bounds, else the error message.</returns>
        protected string ValidateValue(string propertyName, double value, double? minValue, double? maxValue = null)
        {
            if (minValue.HasValue && value < minValue.Value)
            {
                return String.Format(StringResource.Error_Validation_ValueBelowMinimum, propertyName, minValue.Value);
            }

            if (maxValue.HasValue && value > maxValue.Value)
            {
                return String.Format(StringResource.Error_Validation_ValueAboveMaximum, propertyName, maxValue.Value);
            }

            return null;
        }

        #endregion
    }
}
