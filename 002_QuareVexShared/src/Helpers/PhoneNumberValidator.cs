/*
 * Checks phone input by stripping every non-digit and requiring exactly ten digits: (555) 123-4567
 * passes, while +1 555 123 4567 has 11 digits and fails. Null or empty input is invalid.
 */
using System.Text.RegularExpressions;

namespace QuareVex.Shared.Helpers
{
    public static class PhoneNumberValidator
    {
        public static bool IsValidPhonenumber(string inputPhone)
        {
            bool isValid = true;

            if (string.IsNullOrEmpty(inputPhone))
            {
                isValid = false;
                return isValid;
            }


            if (SanitizePhoneNumber(inputPhone).Length != 10)
                isValid = false;


            return isValid;
        }


        public static string? SanitizePhoneNumber(string inputPhone)
        {
            if (string.IsNullOrEmpty(inputPhone))
                return inputPhone;

            return Regex.Replace(inputPhone, "[^0-9]", "");
        }
    }
}
