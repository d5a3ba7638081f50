/*
 * Carries information text together with an Id and a SearchableObject string, all as plain
 * settable properties on ModelBase. IsValid clears the given list and collects the non-null
 * results of GetValidationError for each entry in ValidatedProperties. With that array empty, no
 * error is produced and IsValid returns true.
 */
using System;
using System.Collections.Generic;

namespace BelraRix.StoreAssistant.Core.Model
{
    public class SearchableObjectInformation : ModelBase
    {
        #region Public Constructors
        //*******************************************************************
        public SearchableObjectInformation()
        {

        }
        #endregion //Public Constructors

        #region Public Members
        //*******************************************************************
        public string InformationText { get; set; }

        public string Id { get; set; }

        public string SearchableObject { get; set; }
        #endregion //Public Members

        #region Validation

        static readonly string[] ValidatedProperties = new string[]
        {
        }; 

        //*******************************************************************
        protected override string GetValidationError(string propertyName)
        {
            // Names outside ValidatedProperties are never checked, and with the array empty that
            // is every name.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            return error;
        }

        //***********************************************************************
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string error = null;

            //Validate all the properties.
            foreach (string propertyName in ValidatedProperties)
            {
                error = this.GetValidationError(propertyName);
                if (error != null)
                    errors.Add(error);
            }

            // The object is valid exactly when no property added an error.
            if (errors.Count > 0)
                return false;
            return true;
        } 
        #endregion

    }
}
