using System.Net.Http.Json;
using System.Text.Json;
using QuareVex.Client.Services.Api;

namespace QuareVex.Client.Extensions;

public static class HttpResponseMessageExtensions
{
    // "blah";
    // ["blah", "wheee"];
    // {"":["error1", "error2"]} - follows the Microsoft "ValidationProblemDetails" format (https://datatracker.ietf.org/doc/html/rfc7807)
    // https://github.com/microsoft/aspnetcore/blob/40daea226a8cba0a01e8e0ebd5dc2b1822bcd2d0/src/Http/Http.Abstractions/src/ValidationProblemDetails.cs#L51
    public static async Task<ApiResponse<T>> ToApiResponse<T>(this HttpResponseMessage response)
    {
        // Any failure below, including deserialisation, becomes an entry in AdditionalErrors
        // instead of an exception.
        ApiResponse<T> result = new ApiResponse<T>();
        try
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // This handles serializing the T object, but if T is a string, it returns a tag NOT
                // wrapped in quotation marks (because string[] and such (T is technically an object)
                // need the quotes for JSON deserialization. This check below handles it so that it still
                // returns a string from the controller action directly and is unwrapped.
                try
                {
                    if (response.Content.Headers.ContentType?.MediaType == "text/plain")
                    {
                        var str = await response.Content.ReadAsStringAsync();
                        // Plain text is converted directly, which only succeeds when T is string
                        // or another type Convert can parse from text.
                        result.Data = (T)Convert.ChangeType(str, typeof(T));
                    }
                    else
                    {
                        result.Data = await response.Content.ReadFromJsonAsync<T>();
                    }
                }
                catch (JsonException)
                {
                    // ignored: likely just a string, but this is checked above.
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
            {
                // JSON 400 bodies are first read as a field-to-messages dictionary; a bare JSON
                // string falls back to a single message.
                if (response.Content.Headers.ContentType.MediaType == "application/json")
                {
                    // this if the response is from an ApiController (so it returns in ValidationProblemDetails format)
                    JsonElement json = await response.Content.ReadFromJsonAsync<JsonElement>();

                    try
                    {
                        // Keys become field names used by ApiResponseHelper; an empty key holds
                        // errors not tied to a field.
                        result.ModelStateErrors =
                            JsonSerializer.Deserialize<Dictionary<string, List<string>>>(json.GetRawText());
                    }
                    catch (JsonException)
                    {
                        // this is if the response is from normal ASP Core Controller or Minimal API
                        string message = JsonSerializer.Deserialize<string>(json.GetRawText());
                        await AddResponseToAdditionalErrors(result, message: message);
                    }
                }
                else
                {
                    await AddResponseToAdditionalErrors(result, response);
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
            {
                await AddResponseToAdditionalErrors(result, response);
            }
            else // Not found
            {
                await AddResponseToAdditionalErrors(result, response);
            }
        }
        catch (Exception ex)
        {
            await AddResponseToAdditionalErrors(result, message: ex.Message);
        }

        // The raw response is always attached so callers can check the status code even after
        // errors.
        result.HttpResponseMessage = response;
        return result;
    }

    private static async Task AddResponseToAdditionalErrors<T>(ApiResponse<T> result,
        HttpResponseMessage? response = null, string? message = null)
    {
        // A message alone is stored as is; otherwise the response body is read and kept only if
        // non-empty.
        if (response == null && message != null)
        {
            result.AdditionalErrors.Add(message);
            return;
        }

        string str = await response.Content.ReadAsStringAsync();
        if (!string.IsNullOrEmpty(str))
        {
            result.AdditionalErrors.Add(str);
        }
    }
}
