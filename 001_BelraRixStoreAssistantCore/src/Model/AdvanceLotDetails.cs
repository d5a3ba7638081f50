/*
 * Model holding a single hidden flag for a lot. CloneFrom copies only that flag, and validation
 * follows the ModelBase pattern over an empty list of validated properties.
 */
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Tool;
using BelraRix.StoreAssistant.Core.Properties;


namespace BelraRix.StoreAssistant.Core.Model
{
    public class AdvanceLotDetails : ModelBase
    {
        public void CloneFrom(ref AdvanceLotDetails srcAdvanceLotDetails)
        {
            this.IsHidden = srcAdvanceLotDetails.IsHidden;
        }

        #region Constructor
        static readonly string[] ValidatedProperties = 
        {

        };
        public AdvanceLotDetails()
        {

        }
        #endregion

        #region Model Properties

        private bool _isHidden = false;
        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                // Assigning the current value returns early and leaves the field as it is.
                if (_isHidden == value)
                    return;

                _isHidden = value;
            }
        }
        #endregion
        #region Validation
        /// <summary>
        /// Returns null for a name outside ValidatedProperties; for a listed name the error stays
        /// null.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = null;

            if (System.Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            return error;
        }

        /// <summary>
        /// Clears the caller's list, which must not be null, then adds each non-null error message.
        /// With no validated properties nothing is added and the result is true.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string errorMessage = null;
            foreach (string propertyName in ValidatedProperties)
            {
                errorMessage = GetValidationError(propertyName);
                if (errorMessage != null)
                    errors.Add(errorMessage);
            }
            if (errors.Count != 0)
                return false;
            return true;
        }
        #endregion

        public void OnDispose()
        {
        }
    }
}
