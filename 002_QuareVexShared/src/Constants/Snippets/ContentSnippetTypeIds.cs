/*
 * GUID strings for the four content snippet types: SOW, SprintReview, Marketing and Internal.
 */
namespace QuareVex.Shared.Constants.Snippets;

public static class ContentSnippetTypeIds
{
    public const string SOW = "cdee34b9-fd54-41f3-a48c-365f98c95e3b";
    public const string SprintReview = "0f85c005-66ab-4dc8-894b-1a3ffdb33936";
    public const string Marketing = "65cc2ed0-4ca2-4c2a-8975-e303418edbbe";
    public const string Internal = "e4c3102f-8f4f-4cf0-bc74-9a2ec4424471";

}
