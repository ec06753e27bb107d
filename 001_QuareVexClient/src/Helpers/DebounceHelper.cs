/*
 * Debounces search input: a true result tells the caller to skip its work.
 */
namespace QuareVex.Client.Helpers;

public class DebounceHelper : IDisposable
{
    private CancellationTokenSource _tokenSource = new();

    /// <summary>
    /// Empty text returns false at once without any delay, and text below minimumChars returns
    /// true; otherwise the previous pending delay is canceled, so that earlier call ends in
    /// TaskCanceledException instead of returning.
    /// </summary>
    public async Task<bool> DebounceAsync(string searchText, int minimumChars = 0, int debounceDelay = 300)
    {
        if (!string.IsNullOrEmpty(searchText))
        {
            if (searchText.Length < minimumChars)
            {
                return true;
            }

            _tokenSource.Cancel();
            _tokenSource.Dispose();
            _tokenSource = new();
            var cancellationToken = _tokenSource.Token;

            await Task.Delay(debounceDelay, cancellationToken);

            if (searchText.Length < minimumChars)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public void Dispose()
    {
        try
        {
            _tokenSource.Dispose();
        }
        catch
        {
            // ignored
        }
    }
}
