using System;
using System.Collections.Generic;


namespace BelraRix.StoreAssistant.Core.Model
{
    public class About : ModelBase
    {
        #region Public Constructors

        //*******************************************************************
        public About()
        {
        }
        #endregion //Public Constructors

        #region Public Members
        //*******************************************************************
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        public string LIcenseDetails { get; set; }
        public string Copyright { get; set; }
        #endregion //Public Members

        #region Validation
        /// <summary>
        /// IsValid checks only the names listed here, so with no entries GetValidationError returns
        /// null for every name.
        /// </summary>
        static readonly string[] ValidatedProperties = new string[]
        {
        };


        //*******************************************************************
        protected override string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            return error;
        }
        #endregion //Validation


        #region Errors & Validation
        //*******************************************************************
        public override bool IsValid(ref List<string> errors)
        {
            // Clearing first means the list holds only this call's errors, even when the caller
            // reuses a list from an earlier check.
            errors.Clear();
            string error = null;

            //Validate all the properties.
            foreach (string propertyName in ValidatedProperties)
            {
                error = this.GetValidationError(propertyName);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0)
                return false;
            return true;
        }
        #endregion //Errors & Validation
    }
}
