using System;
using System.Collections.Generic;
using BelraRix.StoreAssistant.Core.Properties;
using BelraRix.StoreAssistant.Core.BLL;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Each of the three fields is checked on its own for emptiness, length and symbols, with
    /// messages from StringResource.
    /// </summary>
    public class ChangePassword : ModelBase
    {
        #region Constructors

        /// <summary>
        /// Fields start as empty strings, not null, so the validators can read them straight away.
        /// </summary>
        public ChangePassword()
        {
            CurrentPassword = String.Empty;
            NewPassword = String.Empty;
            ConfirmPassword = String.Empty;
        }

        #endregion

        #region Public Properties

        public String CurrentPassword { get; set; }
        public String NewPassword { get; set; }
        public String ConfirmPassword { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The source must be non-null, and all three fields are overwritten.
        /// </summary>
        public void CloneFrom(ref ChangePassword srcChangePassword)
        {
            this.CurrentPassword = srcChangePassword.CurrentPassword;
            this.NewPassword = srcChangePassword.NewPassword;
            this.ConfirmPassword = srcChangePassword.ConfirmPassword;
        }
        
        #endregion

        #region Validations

        /// <summary>
        /// Lengths are counted with String.Length, i.e. in UTF-16 code units, with 1 to 16 allowed
        /// for each field.
        /// </summary>
        public const Int32 MinCurrentPasswordLength = 1;
        public const Int32 MaxCurrentPasswordLength = 16;

        public const Int32 MinNewPasswordLength = 1;
        public const Int32 MaxNewPasswordLength = 16;

        public const Int32 MinConfirmPasswordLength = 1;
        public const Int32 MaxConfirmPasswordLength = 16;

        /// <summary>
        /// Validates current password. Returns an error message indicating
        /// what is wrong with it. The error message is meant to be displayed
        /// to the user. Returns null when there is no error.
        /// </summary>
        private String ValidateCurrentPassword()
        {
            // current password is empty
            if (CurrentPassword.IsEmpty() == true)
                return StringResource.Error_ChangePassword_CurrentPassword_Empty;

            // length of the current password is greater than/ less than expected
            String strLengthError = ValidateLength(StringResource.Name, CurrentPassword.Length, MinCurrentPasswordLength, MaxCurrentPasswordLength);
            // The empty check runs first, so an empty field reports its own Empty message and
            // never the length message.
            if (strLengthError != null)
                return strLengthError;

            // current password contains symbols that are not allowed
            List<Char> allowedSymbols = new List<Char>() { };
            // Reached only after the length test passes, so each field yields at most one message.
            if (CurrentPassword.ContainsSymbol(allowedSymbols) == true)
                return StringResource.Error_ChangePassword_CurrentPassword_SymbolsPresent;

            return null;
        }

        /// <summary>
        /// Validates new password. Returns an error message indicating
        /// what is wrong with it. The error message is meant to be displayed
        /// to the user. Returns null when there is no error.
        /// </summary>
        private String ValidateNewPassword()
        {
            // new password is empty
            if (NewPassword.IsEmpty() == true)
                return StringResource.Error_ChangePassword_NewPassword_Empty;

            // length of the new password is greater than/ less than expected
            String strLengthError = ValidateLength(StringResource.Name, NewPassword.Length, MinNewPasswordLength, MaxNewPasswordLength);
            if (strLengthError != null)
                return strLengthError;

            // new password contains symbols that are not allowed
            List<Char> allowedSymbols = new List<Char>() { };
            if (NewPassword.ContainsSymbol(allowedSymbols) == true)
                return StringResource.Error_ChangePassword_NewPassword_SymbolsPresent;            

            return null;
        }

        /// <summary>
        /// Validates confirm password. Returns an error message indicating
        /// what is wrong with it. The error message is meant to be displayed
        /// to the user. Returns null when there is no error.
        /// </summary>
        private String ValidateConfirmPassword()
        {
            // confirm password is empty
            if (ConfirmPassword.IsEmpty() == true)
                return StringResource.Error_ChangePassword_ConfirmPassword_Empty;

            // length of the confirm password is greater than/ less than expected
            String strLengthError = ValidateLength(StringResource.Name, ConfirmPassword.Length, MinConfirmPasswordLength, MaxConfirmPasswordLength);
            if (strLengthError != null)
                return strLengthError;

            // confirm password contains symbols that are not allowed
            List<Char> allowedSymbols = new List<Char>() { };
            if (ConfirmPassword.ContainsSymbol(allowedSymbols) == true)
                return StringResource.Error_ChangePassword_ConfirmPassword_SymbolsPresent;

            return null;
        }

        #region Implementation

        // Returns the validation error of the given property, or null when it is valid
        protected override String GetValidationError(String propertyName)
        {
            // Names outside ValidatedProperties return null here, so the default branch is hit
            // only if the array gains a name without a matching case.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            String error = null;

            switch (propertyName)
            {
                case "CurrentPassword":
                    error = this.ValidateCurrentPassword();
                    break;

                case "NewPassword":
                    error = this.ValidateNewPassword();
                    break;

                case "ConfirmPassword":
                    error = this.ValidateConfirmPassword();
                    break;

                default:
                    // silently ignore unknown property
                    break;
            }

            return error;
        }

        // Collects the validation errors of all validated properties and returns false if there are any
        public override Boolean IsValid(ref List<String> errors)
        {
            // Clears the caller's list first, so it ends with one message per failing field, in
            // ValidatedProperties order. An empty list means valid, and the list must be non-null.
            errors.Clear();
            String error = null;

            foreach (String property in ValidatedProperties)
            {
                error = GetValidationError(property);
                if (error != null)
                    errors.Add(error);
            }

            if (errors.Count > 0)
            {
                return false;
            }

            return true;
        }

        #region Data

        /// <summary>
        /// These names must match the switch cases exactly, or that field is never checked.
        /// </summary>
        private static readonly String[] ValidatedProperties =
        {
            "CurrentPassword",
            "NewPassword",
            "ConfirmPassword"
        };

        #endregion

        #endregion

        #endregion
    }
}
