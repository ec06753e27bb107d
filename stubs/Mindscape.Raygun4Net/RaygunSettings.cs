// Stand-in for Raygun4Net (not served by any registry): the settings section bound from configuration.
namespace Mindscape.Raygun4Net;

public class RaygunSettings
{
    public string? ApiKey { get; set; }
}
