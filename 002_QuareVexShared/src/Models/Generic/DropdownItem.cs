/*
 * Pairs a display name with a string value, and each falls back to the other when unset.
 */
namespace QuareVex.Shared.Models.Generic;

public struct DropdownItem
{
    private string _name;
    private string _value;
        
    public string Name
    {
        // Falls back to the value, then to "", so setting only Value "A" also gives Name "A", and
        // a default struct returns "" for both.
        get => _name ?? _value ?? "";
        set => _name = value;
    }

    public string Value
    {
        get => _value ?? _name ?? "";
        set => _value = value;
    }
        
    public int SortOrder { get; set; }
}
