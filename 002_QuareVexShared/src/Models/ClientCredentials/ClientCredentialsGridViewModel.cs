/*
 * A credential row in a grid, naming its client, its application and the username.
 */
namespace QuareVex.Shared.Models.ClientCredentials;

public class ClientCredentialsGridViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ClientName { get; set; }
    public string ApplicationName { get; set; }
    public string Username { get; set; }
}
