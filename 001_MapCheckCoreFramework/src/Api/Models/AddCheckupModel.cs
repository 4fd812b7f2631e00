/*
 * Defines the JSON sent when a checkup is added: the issue id, the checkup's coordinates and
 * flags, and upload models for the photos before and after. JsonProperty attributes map each
 * PascalCase property to a snake_case key, for example IssueId to "issue_id".
 */
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
    [JsonObject]
    public class AddCheckupModel
    {
        [JsonProperty(PropertyName = "issue_id")]
        public string IssueId { get; set; }

        [JsonProperty(PropertyName = "checkup")]
        public Checkup Checkup { get; set; }

        [JsonProperty(PropertyName = "photo_after")]
        public UploadModel PhotoAfter { get; set; }

        [JsonProperty(PropertyName = "photo_before")]
        public UploadModel PhotoBefore { get; set; }
    }

    [JsonObject]
    public class Checkup
    {
        /// <summary>
        /// Every field here is a string, so coordinates and flags are serialized as JSON strings,
        /// not as numbers or booleans.
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        public string Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public string Longitude { get; set; }

        [JsonProperty(PropertyName = "created_in_mobile")]
        public string CreateInMobile { get; set; }

        [JsonProperty(PropertyName = "event_type")]
        public string EventType { get; set; }

        [JsonProperty(PropertyName = "removal_required")]
        public string RemovalRequired { get; set; }
    }
}
