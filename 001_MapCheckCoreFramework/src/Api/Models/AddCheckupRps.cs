/*
 * Holds a checkup response: the status, a single error and an error list read from JSON, plus an
 * HTTP status code that JsonIgnore keeps out of the JSON and that is set in code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;

namespace MapCheck.Core.Framework.Api.Models
{
    [JsonObject]
    public class AddCheckupRps
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
        [JsonProperty(PropertyName = "errors")]
        public List<string> Errors { get; set; }
        [JsonIgnore]
        public HttpStatusCode StatusCod { get; set; }
    }
}
