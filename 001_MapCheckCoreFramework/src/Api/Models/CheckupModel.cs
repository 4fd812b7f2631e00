/*
 * Holds one checkup record from the server: the issue it belongs to, its coordinates, the blue and
 * grey container counts, the creation time, and image links with content types for before and
 * after. In the shown code it arrives as the last_checkup member of CheckupModelRsp.
 */
using Newtonsoft.Json;
namespace MapCheck.Core.Framework.Api.Models
{
    [JsonObject]
    public class CheckupModel
    {
        [JsonProperty("id")]
        public int Id{ get; set; }
		
        [JsonProperty("issue_id")]
        public int IssueId{ get; set; }
		
        [JsonProperty("issue_subject")]
        public string IssueSubject{ get; set; }
		
        /// <summary>
        /// Coordinates are kept as strings, and nothing here parses them.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude{ get; set; }
		
        [JsonProperty("longitude")]
        public string Longitude{ get; set; }
		
        [JsonProperty("blue_contaner_count")]
        public int BlueContainerCount{ get; set; }
		
        [JsonProperty("grey_contaner_count")]
        public int GreyContainerCount{ get; set; }
		
		[JsonProperty("created_date")]
		public string CreateDate { get; set; }
        
		[JsonProperty("url_image_before")]
		public string UrlImageBefore { get; set; }
		
		[JsonProperty("content_type_before")]
		public string ContentTypeBefore { get; set; }
		
		[JsonProperty("url_image_after")]
		public string UrlImageAfter { get; set; }
		
		[JsonProperty("content_type_after")]
		public string ContentTypeAfter { get; set; }
    }
}
