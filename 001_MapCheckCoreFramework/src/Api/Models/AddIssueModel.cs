/*
 * Wraps a new issue under the JSON key "issue". Attachments and the HTTP status code are skipped
 * by the serializer and exist only in memory.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;

namespace MapCheck.Core.Framework.Api.Models
{
    [JsonObject]
    public class AddIssueModel
    {
        [JsonProperty(PropertyName = "issue")]
        public AddModel AddIssue { get; set; }
        [JsonIgnore]
        public List<AttachmentModel> Attachments { get; set; }
        [JsonIgnore]
        public HttpStatusCode StatusCod { get; set; }
    }
}
