/*
 * Holds the API token of one integration type.
 */
namespace QuareVex.Shared.Models.TenantIntegrationTypeModels;

public class SlackTypeModel
{
    public string ApiToken { get; set; }
}
