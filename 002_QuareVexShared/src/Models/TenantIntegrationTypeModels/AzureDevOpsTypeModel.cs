/*
 * Holds one integration type's settings: organization name, app id and client secret, scopes and
 * stored access-token data.
 */
namespace QuareVex.Shared.Models.TenantIntegrationTypeModels;

public class AzureDevOpsTypeModel
{
    public string OrganizationName { get; set; }
    public string AppId { get; set; }
    public string ClientSecret { get; set; }
    public string Scopes { get; set; }
    public string VsoAccessTokenData { get; set; }
}
