/*
 * Converts strings to Blazor markup, which renders unencoded, or strips anything inside angle
 * brackets.
 */
using Microsoft.AspNetCore.Components;

namespace QuareVex.Client.Extensions;

public static class TextExtensions
{
    public static MarkupString AsMarkup(this string s)
    {
        return (MarkupString)s;
    }

    /// <summary>
    /// Copies characters outside '&lt;'...'&gt;' pairs into a buffer the input's length, since the
    /// output never grows; "a&lt;b&gt;c" gives "ac", and a stray '&gt;' is dropped too.
    /// </summary>
    public static string RemoveHtmlTagsCharArray(this string html)
    {
        var array = new char[html.Length];
        int arrayIndex = 0;
        bool inside = false;

        for (var i = 0; i < html.Length; i++)
        {
            char let = html[i];
            if (let == '<')
            {
                inside = true;
                continue;
            }

            if (let == '>')
            {
                inside = false;
                continue;
            }

            if (!inside)
            {
                array[arrayIndex] = let;
                arrayIndex++;
            }
        }

        return new string(array, 0, arrayIndex);
    }
}
