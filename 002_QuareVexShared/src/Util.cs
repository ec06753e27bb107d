/*
 * Stateless string and date helpers. The date side centres on YearDiff: the year-range methods use
 * it to find the anniversary year holding a date, then clamp the result with Min. Min's nullable
 * overloads treat a missing value as absent.
 */
using System;
using System.Linq;

namespace QuareVex.Shared
{
    public static class Util
    {
        /// <summary>
        /// Skips null and empty values: (',', "a", null, "", "b") gives "a,b". The whitespace
        /// variants also skip " ".
        /// </summary>
        public static string JoinSkippingNullOrEmpty(Char separator, params String[] values)
        {
            return String.Join(separator, values.Where(s => !String.IsNullOrEmpty(s)));
        }
        
        public static string JoinSkippingNullOrEmpty(String separator, params String[] values)
        {
            return String.Join(separator, values.Where(s => !String.IsNullOrEmpty(s)));
        }

        public static string JoinSkippingNullOrWhitespace(Char separator, params String[] values)
        {
            return String.Join(separator, values.Where(s => !String.IsNullOrWhiteSpace(s)));
        }
        
        public static string JoinSkippingNullOrWhiteSpace(String separator, params String[] values)
        {
            return String.Join(separator, values.Where(s => !String.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Keeps only Char.IsDigit characters, so "(555) 123-4567" gives "5551234567". Null input
        /// throws.
        /// </summary>
        public static string OnlyNumbers(string str)
        {
            return new string(str.Where(Char.IsDigit).ToArray());
        }

        /// <summary>
        /// Output can reach maxChars + 3 characters: ("abcdef", 3) gives "abc...".
        /// </summary>
        public static string Truncate(this string value, int maxChars)
        {
            return value.Length <= maxChars ? value : value.Substring(0, maxChars) + "...";
        }

        /// <summary>
        /// Picks the first non-blank argument even if it has no digits. ("", " ", "x1-2") gives
        /// "12", and ("ab") gives "" rather than null.
        /// </summary>
        public static string OnlyNumbersNotNullOrWhiteSpace(params string[] strs) => strs.Where(s => !String.IsNullOrWhiteSpace(s)).FirstOrDefault() is { } s ? OnlyNumbers(s) : null;

        /// <summary>
        /// Replaces each run of characters other than letters, digits and -._@+
        /// with a single plus sign
        /// </summary>
        public static string ToUsername(string str)
        {
            const string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-._@+";
            string newString = "";
            char? lastCharUsed = null;
            // A run of disallowed characters adds one plus, and a literal plus in the input also
            // counts as one. So "a !b" and "a+ b" both give "a+b". Matching is ordinal, so
            // accented letters are replaced.
            for (int i = 0; i < str.Length; i++)
            {
                var c = str[i];
                if (characters.Contains(c))
                {
                    newString += c;
                    lastCharUsed = c;
                }
                else if (lastCharUsed != '+')
                {   
                    newString += "+";
                    lastCharUsed = '+';
                }
            }
            // remove any dangling plus signs
            newString = newString.Trim('+');
            return newString;   
        }

        public static string UrlCombine(params string[] urlParts)
        {
            // Only a leading slash is removed. ("base", "/api") gives "base/api", but ("base/",
            // "api") gives "base//api".
            var urlSegments = urlParts.Select(x => x.StartsWith("/") && !x.StartsWith("http") ? x[1..] : x);

            return String.Join("/", urlSegments);
        }

        public static string DateRangeAsString(DateTime? start, DateTime? end)
        {
            if (start == null && end == null) return "";
            if (start == null || end == null) return $"{(start ?? end):M/d/yyyy}";

            // Parts shared with end are dropped from start; for example, dates in the same month
            // print as M/d-d/yyyy. Only date parts are compared, "/" is the culture's date
            // separator, and a start after end is not reordered.
            if (start.Value.Year != end.Value.Year) return $"{start:M/d/yyyy}-{end:M/d/yyyy}";
            if (start.Value.Month != end.Value.Month) return $"{start:M/d}-{end:M/d/yyyy}";
            if (start.Value.Day != end.Value.Day) return $"{start:M/d}-{end:d/yyyy}";
            return $"{start:M/d/yyyy}";
        }

        /// <summary>
        /// Starts one year short and adds it back once the anniversary is reached. From the 10th of
        /// a month to the 9th five years later gives 4; to the 10th gives 5. A null gives 0.
        /// </summary>
        public static int YearDiff(DateTime? start, DateTime? end)
        {
            if (start == null || end == null) return 0;
            var years = end.Value.Year - start.Value.Year - 1;
            var add = (end.Value.Month > start.Value.Month || 
               (end.Value.Month == start.Value.Month && end.Value.Day >= start.Value.Day)) ? 1 : 0;
            return years + add;
        }

        /// <summary>
        /// A start on 15 June with a date in January two years later gives YearDiff 1. The range
        /// then runs from 15 June a year later to the following 15 June, with each bound capped at
        /// end.
        /// </summary>
        public static (DateTime start, DateTime end) YearRangeInDateRange(DateTime start, DateTime end, DateTime date)
        {
            var years = YearDiff(start, date);
            var yearRangeStart = start.AddYears(years);
            var yearRangeEnd = yearRangeStart.AddYears(1);
            return (Min(yearRangeStart, end), Min(yearRangeEnd, end));
        }

        /// <summary>
        /// Counting from the first of start's month makes any date in that month reach the
        /// anniversary, while the range still opens on start's own day.
        /// </summary>
        public static (DateTime start, DateTime end) YearRangeInDateRangeByFirstOfMonth(DateTime start, DateTime end, DateTime date)
        {
            var years = YearDiff(new DateTime(start.Year, start.Month, 1), date);
            var yearRangeStart = start.AddYears(years);
            var yearRangeEnd = yearRangeStart.AddYears(1);
            return (Min(yearRangeStart, end), Min(yearRangeEnd, end));
        }

        public static DateTime Min(DateTime d1, DateTime d2)
        {
            return d1 < d2 ? d1 : d2;
        }
        public static DateTime Min(DateTime d1, DateTime? d2)
        {
            return d2.HasValue ? Min(d1, d2.Value) : d1;
        }
        public static DateTime Min(DateTime? d1, DateTime d2)
        {
            return d1.HasValue ? Min(d1.Value, d2) : d2;
        }
        /// <summary>
        /// Only two nulls give null; the Max overloads mirror this.
        /// </summary>
        public static DateTime? Min(DateTime? d1, DateTime? d2)
        {
            return (d1.HasValue || d2.HasValue) ? d1.HasValue ? Min(d1.Value, d2) : Min(d1, d2.Value) : null;
        }

        public static DateTime Max(DateTime d1, DateTime d2)
        {
            return d1 > d2 ? d1 : d2;
        }
        public static DateTime Max(DateTime d1, DateTime? d2)
        {
            return d2.HasValue ? Max(d1, d2.Value) : d1;
        }
        public static DateTime Max(DateTime? d1, DateTime d2)
        {
            return d1.HasValue ? Max(d1.Value, d2) : d2;
        }
        public static DateTime? Max(DateTime? d1, DateTime? d2)
        {
            return (d1.HasValue || d2.HasValue) ? d1.HasValue ? Max(d1.Value, d2) : Max(d1, d2.Value) : null;
        }
    }
}
