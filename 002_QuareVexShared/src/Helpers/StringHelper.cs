/*
 * Builds upper-case initials from a full name split on spaces, skipping empty words from repeated
 * spaces: "first  middle last" gives FML, and null or empty input gives an empty string.
 */
using System;

namespace QuareVex.Shared.Helpers
{
    public static class StringHelper
    {
        public static string GetUserInitials(this string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return string.Empty;
            string[] words = fullName.Split(' ');
            string initials = string.Empty;

            foreach (var word in words)
            {
                if (!string.IsNullOrEmpty(word))
                    initials += word[0];
            }
            return initials.ToUpper();
        }
    }
}
