/*
 * Puts a 400 response's field errors on a Blazor form and returns the other errors.
 */
using Microsoft.AspNetCore.Components.Forms;
using QuareVex.Client.Services.Api;
using System.Net;

namespace QuareVex.Client.Helpers;

public static class ApiResponseHelper
{
    public static List<string> ProcessServerValidation<T>(this EditContext editContext, ApiResponse<T> response)
    {
        if (response.HttpResponseMessage.StatusCode == HttpStatusCode.BadRequest
            && response.ModelStateErrors != null
            && response.ModelStateErrors.Any())
        {
            // Keys name form fields; each call makes a new store and subscribes two more handlers,
            // which clear all messages on the next validation and one field's messages when it
            // changes.
            var messageStore = new ValidationMessageStore(editContext);
            foreach (var error in response.ModelStateErrors)
                error.Value.ForEach(x => { messageStore.Add(editContext.Field(error.Key), x); });

            editContext.OnValidationRequested += (s, e) => messageStore.Clear();
            editContext.OnFieldChanged += (s, e) => messageStore.Clear(e.FieldIdentifier);
            editContext.NotifyValidationStateChanged();
        }

        return response.AdditionalErrors;
    }
}
