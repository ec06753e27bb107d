// Stand-in for the maker's extension library (Agilx.Extensions, not served by any registry): an enum's members as number and [Display] name.
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Agilx.Extensions;

public static class Enum<T> where T : struct, Enum
{
    /// <summary>Each member of T in declaration order: its number as Value, its [Display] name (else its own name) as Name.</summary>
    public static List<(int Value, string Name)> ToFriendlyListUsingDisplay => typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
        .Select(f => (Convert.ToInt32(f.GetValue(null)), f.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? f.Name))
        .ToList();
}
