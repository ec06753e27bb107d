/*
 * Reports whether Google access is authorized, where to redirect next, and any error.
 */
namespace QuareVex.Shared.Models.Google;

public class GoogleAuthResponse
{
    public bool IsAuthorized { get; set; }
    public string RedirectUri { get; set; }
    public string Error { get; set; }
}
