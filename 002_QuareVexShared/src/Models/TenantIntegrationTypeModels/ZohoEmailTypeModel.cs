/*
 * Holds the API key and full URL of one integration type.
 */
namespace QuareVex.Shared.Models.TenantIntegrationTypeModels;

public class ZohoEmailTypeModel
{
    public string ApiKey { get; set; }
    public string FullUrl { get; set; }
}
