/*
 * Client for the api/Marketing endpoints covering web contacts, email templates, and a template's
 * fields, targets and attachments. Lists under a template are fetched by the template id, while
 * single items are fetched, copied or deleted by their own id, and each id travels as the last
 * path segment. Single reads use GetFromJsonAsync. The two filtered lists post a filter and read
 * the body without a status check. Writes, deletes and the send and bulk-add actions return the
 * raw HttpResponseMessage, so the caller must test its status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Examples;
using QuareVex.Shared.Models.WebContacts;
using QuareVex.Shared.Models.Marketing;
using QuareVex.Shared.Models.Generic;

namespace QuareVex.Client.Services.Api.Marketing
{
    public class MarketingService
    {
        /// <summary>
        /// All calls share this injected client, and the relative "api/Marketing/..." paths resolve
        /// against its BaseAddress.
        /// </summary>
        private HttpClient _httpClient;

        public MarketingService(HttpClient client)
        {
            _httpClient = client;
        }

        public async Task<List<WebContactViewModel>> GetWebContacts(WebContactFilterModel filter)
        {
            // The reply is deserialized whatever its status, so an error body surfaces as a
            // JsonException or an unexpected result rather than an HttpRequestException.
            var request = await _httpClient.PostAsJsonAsync("api/Marketing/GetWebContacts", filter);

            return await request.Content.ReadFromJsonAsync<List<WebContactViewModel>>();
        }

        public async Task<WebContactEditModel> GetWebContactEditModel(string id)
        {
            // GetFromJsonAsync throws HttpRequestException for a non-success status rather than
            // returning a null model. A 200 reply whose body is JSON null would still yield null.
            return await _httpClient.GetFromJsonAsync<WebContactEditModel>($"api/Marketing/GetWebContactEditModel/{id}");
        }

        public async Task<WebContactViewModel> GetWebContactViewModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<WebContactViewModel>($"api/Marketing/GetWebContactViewModel/{id}");
        }

        public async Task<List<DropdownItem>> GetWebContactStatusSelectors()
        {
            return await _httpClient.GetFromJsonAsync<List<DropdownItem>>($"api/Marketing/GetWebContactStatusSelectors");
        }

        /// <summary>
        /// A status update sends the whole view model, not just the id and the new status.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateWebContactStatus(WebContactViewModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/UpdateWebContactStatus", model);
        }

        /// <summary>
        /// Create and update post the same WebContactEditModel type to separate paths, so the
        /// caller picks which one applies.
        /// </summary>
        public async Task<HttpResponseMessage> CreateWebContact(WebContactEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/CreateWebContact", model);
        }

        public async Task<HttpResponseMessage> UpdateWebContact(WebContactEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/UpdateWebContact", model);
        }

        public async Task<HttpResponseMessage> DeleteWebContact(string id)
        {
            // Deletes, copies, sends and bulk adds in this class all use GET, and each returns the
            // response unread.
            return await _httpClient.GetAsync($"api/Marketing/DeleteWebContact/{id}");
        }

        public async Task<HttpResponseMessage> SendTestEmail(string templateId)
        {
            // The test send and the campaign send both take only the template id; the request has
            // no body.
            return await _httpClient.GetAsync($"api/Marketing/SendTestEmail/{templateId}");
        }

        public async Task<HttpResponseMessage> SendEmailCampaign(string templateId)
        {
            return await _httpClient.GetAsync($"api/Marketing/SendEmailCampaign/{templateId}");
        }

        public async Task<HttpResponseMessage> AddAllClientsToEmailTemplate(string templateId)
        {
            // The four AddAll methods differ only in path; each passes just the template id and
            // returns the raw response.
            return await _httpClient.GetAsync($"api/Marketing/AddAllClientsToEmailTemplate/{templateId}");
        }

        public async Task<HttpResponseMessage> AddAllWebContactsToEmailTemplate(string templateId)
        {
            return await _httpClient.GetAsync($"api/Marketing/AddAllWebContactsToEmailTemplate/{templateId}");
        }

        public async Task<HttpResponseMessage> AddAllClientContactsToEmailTemplate(string templateId)
        {
            return await _httpClient.GetAsync($"api/Marketing/AddAllClientContactsToEmailTemplate/{templateId}");
        }

        public async Task<HttpResponseMessage> AddAllClientUsersToEmailTemplate(string templateId)
        {
            return await _httpClient.GetAsync($"api/Marketing/AddAllClientUsersToEmailTemplate/{templateId}");
        }

        public async Task<List<EmailTemplateViewModel>> GetEmailTemplates(EmailTemplateFilterModel filter)
        {
            // Follows the same pattern as GetWebContacts: the filter is posted and the body is
            // read without a status check.
            var request = await _httpClient.PostAsJsonAsync("api/Marketing/GetEmailTemplates", filter);

            return await request.Content.ReadFromJsonAsync<List<EmailTemplateViewModel>>();
        }

        public async Task<List<DropdownItem>> GetEmailTemplateSelectors()
        {
            return await _httpClient.GetFromJsonAsync<List<DropdownItem>>($"api/Marketing/GetEmailTemplateSelectors");
        }

        public async Task<EmailTemplateEditModel> GetEmailTemplateEditModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<EmailTemplateEditModel>($"api/Marketing/GetEmailTemplateEditModel/{id}");
        }

        public async Task<EmailTemplateViewModel> GetEmailTemplateViewModel(string id)
        {
            // The edit and view models of one template come from separate endpoints with the same
            // id, and this class never converts one into the other.
            return await _httpClient.GetFromJsonAsync<EmailTemplateViewModel>($"api/Marketing/GetEmailTemplateViewModel/{id}");
        }

        public async Task<HttpResponseMessage> CreateEmailTemplate(EmailTemplateEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/CreateEmailTemplate", model);
        }

        public async Task<HttpResponseMessage> UpdateEmailTemplate(EmailTemplateEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/UpdateEmailTemplate", model);
        }

        public async Task<HttpResponseMessage> CopyEmailTemplate(string id)
        {
            // Copy takes the source template's id and returns the response unread, so the caller
            // reads any body it needs.
            return await _httpClient.GetAsync($"api/Marketing/CopyEmailTemplate/{id}");
        }

        public async Task<HttpResponseMessage> DeleteEmailTemplate(string id)
        {
            return await _httpClient.GetAsync($"api/Marketing/DeleteEmailTemplate/{id}");
        }

        public async Task<List<EmailTemplateFieldViewModel>> GetEmailTemplateFields(string templateId)
        {
            // Template fields, targets and attachments are each listed by template id but read,
            // updated and deleted by their own id, so the two kinds of id must not be swapped.
            return await _httpClient.GetFromJsonAsync<List<EmailTemplateFieldViewModel>>($"api/Marketing/GetEmailTemplateFields/{templateId}");
        }

        public async Task<EmailTemplateFieldEditModel> GetEmailTemplateFieldEditModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<EmailTemplateFieldEditModel>($"api/Marketing/GetEmailTemplateFieldEditModel/{id}");
        }

        public async Task<EmailTemplateFieldViewModel> GetEmailTemplateFieldViewModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<EmailTemplateFieldViewModel>($"api/Marketing/GetEmailTemplateFieldViewModel/{id}");
        }

        public async Task<HttpResponseMessage> CreateEmailTemplateField(EmailTemplateFieldEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/CreateEmailTemplateField", model);
        }

        public async Task<HttpResponseMessage> UpdateEmailTemplateField(EmailTemplateFieldEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/UpdateEmailTemplateField", model);
        }

        public async Task<HttpResponseMessage> DeleteEmailTemplateField(string id)
        {
            return await _httpClient.GetAsync($"api/Marketing/DeleteEmailTemplateField/{id}");
        }

        public async Task<List<EmailTemplateTargetViewModel>> GetEmailTemplateTargets(string templateId)
        {
            return await _httpClient.GetFromJsonAsync<List<EmailTemplateTargetViewModel>>($"api/Marketing/GetEmailTemplateTargets/{templateId}");
        }

        public async Task<EmailTemplateTargetEditModel> GetEmailTemplateTargetEditModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<EmailTemplateTargetEditModel>($"api/Marketing/GetEmailTemplateTargetEditModel/{id}");
        }

        public async Task<EmailTemplateTargetViewModel> GetEmailTemplateTargetViewModel(string id)
        {
            return await _httpClient.GetFromJsonAsync<EmailTemplateTargetViewModel>($"api/Marketing/GetEmailTemplateTargetViewModel/{id}");
        }

        public async Task<HttpResponseMessage> CreateEmailTemplateTarget(EmailTemplateTargetEditModel model)
        {
            // Targets follow the same create, update and delete shape as fields, each returning
            // the raw response for the caller to check.
            return await _httpClient.PostAsJsonAsync("api/Marketing/CreateEmailTemplateTarget", model);
        }

        public async Task<HttpResponseMessage> UpdateEmailTemplateTarget(EmailTemplateTargetEditModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/UpdateEmailTemplateTarget", model);
        }

        public async Task<HttpResponseMessage> DeleteEmailTemplateTarget(string id)
        {
            return await _httpClient.GetAsync($"api/Marketing/DeleteEmailTemplateTarget/{id}");
        }

        public async Task<List<EmailTemplateAttachmentViewModel>> GetEmailTemplateAttachments(string templateId)
        {
            return await _httpClient.GetFromJsonAsync<List<EmailTemplateAttachmentViewModel>>($"api/Marketing/GetEmailTemplateAttachments/{templateId}");
        }

        /// <summary>
        /// Unlike fields and targets, attachments are created from a view model and have no
        /// edit-model, single-item or update call here.
        /// </summary>
        public async Task<HttpResponseMessage> CreateEmailTemplateAttachment(EmailTemplateAttachmentViewModel model)
        {
            return await _httpClient.PostAsJsonAsync("api/Marketing/CreateEmailTemplateAttachment", model);
        }

        public async Task<HttpResponseMessage> DeleteEmailTemplateAttachment(string id)
        {
            // Deletion uses the attachment's own id, not the template id passed to
            // GetEmailTemplateAttachments.
            return await _httpClient.GetAsync($"api/Marketing/DeleteEmailTemplateAttachment/{id}");
        }
    }
}
