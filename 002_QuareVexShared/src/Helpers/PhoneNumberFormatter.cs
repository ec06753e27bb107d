namespace QuareVex.Shared.Helpers
{
    public static class PhoneNumberFormatter
    {
        public static string? FormatPhoneNumber(string? input)
        {
            try
            {
                if (input is null)
                    return input;
                var phoneNumber = PhoneNumberValidator.SanitizePhoneNumber(input);
                // Any text that is not purely digits after sanitizing, including an empty string,
                // makes Convert throw, and the catch turns that into null.
                var northAmericanPhoneNumberLong = Convert.ToInt64(phoneNumber); // retreive only the number out of the input
                string number;
                // The mask fills from the right, so ten digits 3125550100 give "(312) 555-0100";
                // fewer digits leave the leading slots short, and extra digits widen the first
                // group.
                number = northAmericanPhoneNumberLong.ToString("(###) ###-####"); // format as standard north american phone number
                return number;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
