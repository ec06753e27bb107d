/*
 * Pairs a display name with a typed value and a sort position.
 */
namespace QuareVex.Shared.Models.Generic;

public struct DropdownItem<T>
{
    public string Name { get; set; }

    public T Value { get; set; }

    public int SortOrder { get; set; }
}
