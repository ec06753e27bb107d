/*
 * Validates email strings and strips HTML tags with regular expressions; the email checks use
 * timeouts, so a slow match returns false.
 */
using System;
using System.Text.RegularExpressions;

namespace QuareVex.Shared.Helpers
{
    public static class RegexHelper
    {
        /// <summary>
        /// Validates an email address, includes the MSDN suggested regex and
        /// IDN mapping via the .NET domain name mapping function.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            // Everything after the first @ is converted to ASCII by IdnMapping; an invalid domain
            // throws ArgumentException, which makes the address invalid.
            string DomainMapper(Match match)
            {
                var idn = new System.Globalization.IdnMapping();

                // Use IdnMapping class to convert Unicode domain names.
                string? domainName = idn.GetAscii(match.Groups[2].Value);
                return match.Groups[1].Value + domainName;
            }

            if (string.IsNullOrWhiteSpace(email))
                return false;

            try
            {
                email = Regex.Replace(email, @"(@)(.+)$", DomainMapper,
                    RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                return Regex.IsMatch(email,
                    @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }


        public static string StripHTML(string input)
        {
            // Lazily removes each tag and keeps the text between tags: <b>hi</b> becomes hi.
            return Regex.Replace(input, "<.*?>", String.Empty);
        }
    }
}
