using System;
using System.Collections.Generic;
using System.Windows.Controls;

using BelraRix.StoreAssistant.Core.BLL;
using BelraRix.StoreAssistant.Core.Properties;

namespace BelraRix.StoreAssistant.Core.Model
{
    /// <summary>
    /// Licence details. Name, Phone, Email, Address and Key are required, unlike the optional text
    /// fields of Option. Users must be a whole number of zero or more.
    /// </summary>
    public class License : ModelBase
    {
        #region Constructor
        public License()
        {
        }
        #endregion

        #region Min-Max Lengths
        /// <summary>
        /// For the validated text fields a minimum of 1 never fails, because empty text is rejected
        /// earlier with its own message.
        /// </summary>
        public const int MinIDLength = 1;

        public const int MaxIDLength = 128;

        public const int MinNameLength = 1;

        public const int MaxNameLength = 128;

        public const int MinEmailLength = 1;

        public const int MaxEmailLength = 128;

        public const int MinPhoneLength = 1;

        public const int MaxPhoneLength = 128;

        public const int MinAddressLength = 1;

        public const int MaxAddressLength = 128;

    public const int MinKeyLength = 1;

        public const int MaxKeyLength = 128;

        public const int MinUsersLength = 1;

        public const int MaxUsersLength = 128;
        #endregion

        #region Properties
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public int Users { get; set; }

        public string Address { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Phone.
        /// </summary>
        public string Phone { get; set; }

        ///<summary>
        ///String property for users.
        ///</summary>
        public string UsersText
        {
            // The number as text when valid, otherwise the raw typed text kept from a failed
            // parse.
            get
            {
                if (Users != GlobalUtilities.InvalidNumber)
                {
                    return Users.ToString();
                } //else

                return vUsersText;
            }
            set
            {
                // Entering the text the number already shows changes nothing, and vUsersText keeps
                // its old value.
                if (value == Users.ToString())
                {
                    return;
                } //else

                try
                {
                    // Parsed as Int16 even though Users is an int, so "40000" overflows and is
                    // marked invalid. Null converts to 0, which ValidateUsers accepts.
                    Users = Convert.ToInt16(value);
                }
                catch(Exception)
                {
                    // No cast is needed here, unlike in Option, because Users is an int.
                    Users = GlobalUtilities.InvalidNumber;
                } //finish

                vUsersText = value;
            }
        }
        private string vUsersText = "";

        #endregion

        #region Public Methods
        /// <summary>
        /// Same contract as Option.IsValid: clears the caller's list, collects every message in
        /// ValidatedProperties order, and returns true only when there are none.
        /// </summary>
        public override bool IsValid(ref List<string> errors)
        {
            errors.Clear();
            string message = null;

            foreach (string property in ValidatedProperties)
            {
                //Validate property
                message = GetValidationError(property);

                //if error message is there
                //return false
                if (message != null)
                {
                    errors.Add(message);
                }
            }
            if (errors.Count > 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private Methods
        private string ValidateName()
        {
            // Empty is an error here. Otherwise the name must be 1 to 128 characters, and space is
            // the only forbidden symbol; length is checked before symbols.
            if (this.Name.IsEmpty())
            {
                return StringResource.Error_License_Name_Empty;
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Name,
                                this.Name.Length,
                                MinNameLength,
                                MaxNameLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    if (this.Name.ContainsSymbol(chars))
                    {
                        return StringResource.Error_License_Name_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        private string ValidateAddress()
        {
            // Same rules as Name: required, 1 to 128 characters, no space.
            if (this.Address.IsEmpty())
            {
                return StringResource.Error_License_Address_Empty;
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Address,
                                this.Address.Length,
                                MinAddressLength,
                                MaxAddressLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    if (this.Address.ContainsSymbol(chars))
                    {
                        return StringResource.Error_License_Address_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        private string ValidateEmail()
        {
            // Same rules as Name: required, 1 to 128 characters, no space.
            if (this.Email.IsEmpty())
            {
                return StringResource.Error_License_Email_Empty;
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Email,
                                this.Email.Length,
                                MinEmailLength,
                                MaxEmailLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    if (this.Email.ContainsSymbol(chars))
                    {
                        return StringResource.Error_License_Email_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        private string ValidatePhone()
        {
            // Same rules as Name: required, 1 to 128 characters, no space.
            if (this.Phone.IsEmpty())
            {
                return StringResource.Error_License_Phone_Empty;
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Phone,
                                this.Phone.Length,
                                MinPhoneLength,
                                MaxPhoneLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    if (this.Phone.ContainsSymbol(chars))
                    {
                        return StringResource.Error_License_Phone_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        private string ValidateKey()
        {
            // Same rules as Name: required, 1 to 128 characters, no space.
            if (this.Key.IsEmpty())
            {
                return StringResource.Error_License_Key_Empty;
            }
            else
            {
                string message = ValidateLength(
                                StringResource.Key,
                                this.Key.Length,
                                MinKeyLength,
                                MaxKeyLength
                                );
                //Only if Min-Max Length validation successfull, then proceed for format validation
                if (message == null)
                {
                    //Not allowed to have following symbols.
                    List<char> chars = new List<char>();
                    chars.Add(GlobalUtilities.Space);
                    if (this.Key.ContainsSymbol(chars))
                    {
                        return StringResource.Error_License_Key_SymbolsPresent; //Symbols are present in the from Name validation
                    }
                    else
                    {
                        return null; //Valid value, No message to show
                    }
                }
                else
                {
                    return message; //Invalid value, so show message that generate from Range Validation
                }
            }
        }
        private string ValidateUsers()
        {
            // A failed parse is caught first, before the text is checked.
            if (this.Users == GlobalUtilities.InvalidNumber)
            {
                return StringResource.Error_License_InvalidUsers;
            } //else

            if (this.UsersText.IsNumeric(false, false))
            {
                // Zero is accepted here, whereas Option's counts and margins must be above zero.
                // The highest value that gets this far is 32767, the Int16 limit of the parse.
                if (this.Users >= 0)
                {
                    return null; //Valid value, No message to show               
                } //else

                return StringResource.Error_License_InvalidUsers;
            } //else

            return StringResource.Error_License_InvalidUsers;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// All properties which should be validated. In order.
        /// </summary>
        static readonly string[] ValidatedProperties =
        { 
            "Name",
            "Phone",
            "Email",
            "Address",
            "Users",
            "Key"
        };
        #endregion

        #region Protected Methods
        /// <summary>
        /// Same dispatch as Option.GetValidationError. Names outside ValidatedProperties, including
        /// Id, return null.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            // Only validate properties of our interest
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            // Return appropriate error string for property
            string message = null;
            switch (propertyName)
            {
                case "Name":
                    {
                        message = this.ValidateName();
                        break;
                    }
                case "Address":
                    {
                        message = this.ValidateAddress();
                        break;
                    }
                case "Email":
                    {
                        message = this.ValidateEmail();
                        break;
                    }
                case "Phone":
                    {
                        message = this.ValidatePhone();
                        break;
                    }
                case "Users":
                    {
                        message = this.ValidateUsers();
                        break;
                    }
                case "Key":
                    {
                        message = this.ValidateKey();
                        break;
                    }
            }
            return message;
        }
    #endregion
  }
}
