/*
 * Client status ids as lower-case, hyphenated GUID strings; a Guid holding the same id matches
 * them only after ToString().
 */
namespace QuareVex.Shared.Constants.Clients;

public static class ClientStatusIds
{
    public const string Lead = "52a8589b-89ba-439d-9ed1-99f2a1bc558a";
    public const string Active = "47f2ac54-110b-4e5d-9951-d2d902d643a9";
    public const string OnDemand = "12c6ef35-ac4e-4f2e-a5c4-fdd34a3c58aa";
    public const string Inactive = "21eec86e-05d6-445b-a782-67dd5f078184";
}
