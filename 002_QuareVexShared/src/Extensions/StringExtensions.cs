/*
 * Shortens a string with an ellipsis: a 12-character string cut to 8 becomes its first 5
 * characters plus three dots, 8 characters in total.
 */
namespace QuareVex.Shared.Extensions
{
    public static class StringExtensions
    {

        public static string GetFirst(this string theString, int characters)
        {
            if(theString.Length-3 >= characters)
                return theString.Substring(0, characters-3) + "...";
            return theString;
        }
    }
}
