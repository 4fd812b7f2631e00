/*
 * Envelope for the last-checkup response. ApiCheckup.GetLastCheckup sets the JSON-ignored
 * StatusCod from the HTTP status, or to InternalServerError when the body is empty.
 */
using System.Net;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
    [JsonObject]
    public class CheckupModelRsp
    {
        [JsonProperty("status")]
        public string Status{ get; set; }
		
		[JsonProperty("last_checkup")]
		public CheckupModel Checkup { get; set; }

        [JsonIgnore]
		public HttpStatusCode StatusCod{ get; set; }
    }
}
