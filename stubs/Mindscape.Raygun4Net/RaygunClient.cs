// Stand-in for Raygun4Net (not served by any registry): the crash-report client. Raygun is an outside service that is
// not called, so an exception handed to it is written to the console and sent nowhere.
namespace Mindscape.Raygun4Net;

public class RaygunClient
{
    public RaygunClient(string? apiKey)
    {
    }

    public void SendInBackground(Exception exception)
    {
        Console.Error.WriteLine($"Raygun (not sent): {exception}");
    }
}
