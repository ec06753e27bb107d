/*
 * Holds a parsed API result together with the raw HTTP response and error details. Both error
 * collections start empty rather than null.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace QuareVex.Client.Services.Api
{
    public class ApiResponse<T>
    {
        public HttpResponseMessage HttpResponseMessage { get; set; }
        public T Data { get; set; }
        public List<string> AdditionalErrors { get; set; } = new List<string>();
        public Dictionary<string, List<string>> ModelStateErrors { get; set; } = new Dictionary<string, List<string>>();
    }
}
