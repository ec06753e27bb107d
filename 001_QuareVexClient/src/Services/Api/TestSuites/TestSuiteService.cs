/*
 * Wraps the test-suite endpoints in typed async calls over one injected HttpClient with relative
 * "api/TestSuites/..." paths. These cover suites, sections, test cases, per-case user inputs and
 * their files. Most reads use GetFromJsonAsync, which throws HttpRequestException on a non-success
 * status. Writes either pass the response to ToApiResponse or return the raw HttpResponseMessage.
 * Add and Update first relabel the suite's unspecified start and end dates as local, in place, so
 * that their serialized form carries an offset. Ids are concatenated into query strings as given,
 * so a null id becomes an empty parameter value.
 */
using System.Dynamic;
using System.Net.Http.Json;
using QuareVex.Client.Extensions;
using QuareVex.Shared.Models.Generic;
using QuareVex.Shared.Models.TestSuites;

namespace QuareVex.Client.Services.Api.TestSuites;

public class TestSuiteService
{
    private HttpClient _httpClient;

    public TestSuiteService(HttpClient client)
    {
_httpClient=client;
    }
    public async Task<TelerikDataEnvelope<TestSuiteGridModel>> GetGrid(TestSuiteGridFilterModel req)
    { 
        var response = await _httpClient.PostAsJsonAsync("api/TestSuites/GetGrid", req);
        // Only exactly 200 is accepted. Any other status, 204 included, throws with the status
        // name in the message.
        if (response.StatusCode == System.Net.HttpStatusCode.OK)
            return await response.Content.ReadFromJsonAsync<TelerikDataEnvelope<TestSuiteGridModel>>()!;
        throw new Exception($"The service returned with status {response.StatusCode}");
    }
    
        public async Task<TestSuiteEditModel?> GetById(string? id)
    { 
        // With a null id the request is "...?id=" with an empty value. A non-success answer throws
        // HttpRequestException from GetFromJsonAsync.
        return await _httpClient.GetFromJsonAsync<TestSuiteEditModel>("api/TestSuites/GetById?id=" + id);
    }
        public async Task<TestCaseEditModel?> GetTestCase(string? id)
    { 
        return await _httpClient.GetFromJsonAsync<TestCaseEditModel>("api/TestSuites/GetTestCase?id=" + id);
    }
            public async Task<TestSuiteModel?> GetTestCases(string? id)
    { 
        // Despite the plural name, this yields a single TestSuiteModel rather than a list of test
        // cases.
        return await _httpClient.GetFromJsonAsync<TestSuiteModel>("api/TestSuites/GetTestCases?id=" + id);
    }
                 public async Task<TestCaseSectionEditModel?> GetSectionById(string? id)
    { 
        return await _httpClient.GetFromJsonAsync<TestCaseSectionEditModel>("api/TestSuites/GetSectionById?id=" + id);
    }
public async Task<ApiResponse<string>> Add(TestSuiteEditModel model)
    {
        // This must run before PostAsJsonAsync, because a date's Kind decides whether the JSON
        // text carries an offset.
        SpecificDateKindOnDateOnlyFields(model);
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/Add", model)).ToApiResponse<string>();
    }

    /// <summary>
    /// Only values whose Kind is Unspecified are changed. SpecifyKind keeps the same ticks and
    /// clock time and only relabels them as local. System.Text.Json writes Unspecified values with
    /// no offset and Local values with this machine's offset. So on a machine at UTC+2, a start of
    /// 09:00 Unspecified goes out as 09:00:00+02:00. Null dates and values already Utc or Local are
    /// left alone. The caller's model is modified, so it keeps the new Kind after the call.
    /// </summary>
    private static void SpecificDateKindOnDateOnlyFields(TestSuiteEditModel model)
    {
        if (model.StartDateUtc.HasValue)
        {
            if (model.StartDateUtc.Value.Kind == DateTimeKind.Unspecified)
            {
                var localized = DateTime.SpecifyKind(model.StartDateUtc.Value, DateTimeKind.Local);
                model.StartDateUtc = localized;
            }
        }

        if (model.EndDateUtc.HasValue)
        {
            if (model.EndDateUtc.Value.Kind == DateTimeKind.Unspecified)
            {
                var localized = DateTime.SpecifyKind(model.EndDateUtc.Value, DateTimeKind.Local);
                model.EndDateUtc = localized;
            }
        }
    }

    public async Task<ApiResponse<string>> Update(TestSuiteEditModel model)
    {
        SpecificDateKindOnDateOnlyFields(model);
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/Update", model)).ToApiResponse<string>();
    }
        
    public async Task<ApiResponse<string>> Delete(string id)
    {
        return await (await _httpClient.DeleteAsync("api/TestSuites/Delete?id=" + id)).ToApiResponse<string>();
    }
    
    public async Task<ApiResponse<string>> Clone(string id)
    {
        // Clone is triggered by a GET, unlike the other writes here, which use POST or DELETE.
        return await (await _httpClient.GetAsync("api/TestSuites/Clone?id=" + id)).ToApiResponse<string>();
    }
public async Task<ApiResponse<string>> AddSection(TestCaseSectionEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/AddSection", model)).ToApiResponse<string>();
    }
    public async Task<ApiResponse<string>> UpdateSection(TestCaseSectionEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateSection", model)).ToApiResponse<string>();
    }  
    public async Task<ApiResponse<string>> DeleteSection(string id)
    {
        return await (await _httpClient.DeleteAsync("api/TestSuites/DeleteSection?id=" + id)).ToApiResponse<string>();
    }
public async Task<ApiResponse<string>> AddTestCase(TestCaseEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/AddTestCase", model)).ToApiResponse<string>();
    }
    public async Task<ApiResponse<string>> UpdateTestCase(TestCaseEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateTestCase", model)).ToApiResponse<string>();
    }
    public async Task<ApiResponse<string>> UpdateTestCases(List<TestCaseEditModel> models)
    {
        // The whole list goes as one JSON array in a single request, so all the cases are sent
        // together rather than one call per case.
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateTestCases", models)).ToApiResponse<string>();
    }
    public async Task<ApiResponse<string>> DeleteTestCase(string id)
    {
        return await (await _httpClient.DeleteAsync("api/TestSuites/DeleteTestCase?id=" + id)).ToApiResponse<string>();
    }
    
        public async Task<HttpResponseMessage> CreateTestCaseUserInputFile(TestCaseFileEditViewModel file)
    {
        // The raw response is returned, so checking the status and reading the body are left to
        // the caller.
        return await _httpClient.PostAsJsonAsync("api/TestSuites/CreateTestCaseUserInputFile", file);
    }
    
    
    public async Task<List<TestCaseFileEditViewModel>?> GetTestCaseUserInputFiles(string? testCaseId, string? testCaseUserInputId)
    {
        // Both ids go in the query string joined by "&", and a null in either leaves that
        // parameter empty. For example, testCaseId "7" with a null input id gives
        // "...?testCaseId=7&testCaseUserInputId=".
        return await _httpClient.GetFromJsonAsync<List<TestCaseFileEditViewModel>>("api/TestSuites/GetTestCaseUserInputFiles?testCaseId="
                                                                            + testCaseId + "&"
                                                                            + "testCaseUserInputId=" + testCaseUserInputId);
    }

                public async Task<TestCaseUserInputEditModel?> GetTestCaseUserInputById(string id)
    { 
        return await _httpClient.GetFromJsonAsync<TestCaseUserInputEditModel>("api/TestSuites/GetTestCaseUserInputById?id=" + id);
    }
    public async Task<ApiResponse<string>> UpdateTestCaseUserInputPassFail(TestCaseUserInputEditModel model)
    {
        // The pass/fail flag, the comment and the full input each have their own route, but all
        // three post the same TestCaseUserInputEditModel.
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateTestCaseUserInputPassFail", model)).ToApiResponse<string>();
    }   
    public async Task<ApiResponse<string>> UpdateTestCaseUserInputComment(TestCaseUserInputEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateTestCaseUserInputComment", model)).ToApiResponse<string>();
    }  
    
    public async Task<ApiResponse<string>> UpdateTestCaseUserInput(TestCaseUserInputEditModel model)
    {
        return await (await _httpClient.PostAsJsonAsync("api/TestSuites/UpdateTestCaseUserInput", model)).ToApiResponse<string>();
    }     
    
    public async Task<List<TestCaseUserInputEditModel>?> GetTestCaseFailedInputs(string? id)
    {
        // Failed and passed inputs come from separate routes with the same element type. Both take
        // the test case key as the "id" parameter.
        return await _httpClient.GetFromJsonAsync<List<TestCaseUserInputEditModel>>("api/TestSuites/GetTestCaseFailedInputs?id=" + id);
    }    
    public async Task<List<TestCaseUserInputEditModel>?> GetTestCasePassedInputs(string? id)
    {
        return await _httpClient.GetFromJsonAsync<List<TestCaseUserInputEditModel>>("api/TestSuites/GetTestCasePassedInputs?id=" + id);
    }
    public async Task<ApiResponse<string>> AttachFilesFromInputToStory(string? testCaseUserInputId, string? storyId)
    { 
        // Both ids are sent as query parameters on a GET. The response then goes through
        // ToApiResponse like the other writes instead of being checked for status 200.
        var response = await _httpClient.GetAsync("api/TestSuites/AttachFilesFromInputToStory?testCaseUserInputId=" + testCaseUserInputId + "&storyId=" + storyId);
        return await response.ToApiResponse<string>();
    }
    
        
    public async Task<HttpResponseMessage> EmailTestSuite(TestSuiteEmailModel model)
    {
        return await _httpClient.PostAsJsonAsync("api/TestSuites/EmailTestSuite", model);
    }
        
        
    public async Task<HttpResponseMessage> MarkTestSuiteAsComplete(string? testSuiteId)
    {
        // PostAsJsonAsync needs a body value, and an empty ExpandoObject serializes to "{}". So
        // the request body is an empty JSON object while the suite id travels in the query string.
        return await _httpClient.PostAsJsonAsync("api/TestSuites/MarkTestSuiteAsComplete?testSuiteId=" + testSuiteId, new ExpandoObject());
    }
 public async Task<IEnumerable<DropdownItem>?> GetSelectorByClientId(string? clientId, string? testSuiteId)
    {
        // Both ids are query parameters, and a null for either becomes an empty value, such as
        // "...?clientId=&testSuiteId=5".
        return await _httpClient.GetFromJsonAsync<IEnumerable<DropdownItem>>("api/TestSuites/GetSelectorByClientId?clientId=" + clientId + "&testSuiteId=" + testSuiteId);
    }
}
