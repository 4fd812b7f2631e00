/*
 * Response listing issues with their coordinates and custom fields, plus a count, a status string
 * and the user's role ids. StatusCod is JSON-ignored and left for code to set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class IssuePositionModel
	{
		[JsonProperty("count")]
		public int Count { get; set; }

		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("issues")]
		public List<IssuePosition> Items { get; set; }

		[JsonProperty("user_role_id")]
		public List<int> UserRoles { get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }


	}



	/// <summary>
	/// Without JsonObject this binds through Json.NET's default property contract, which still
	/// honours each JsonProperty key.
	/// </summary>
	public class IssuePosition
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("subject")]
		public string Subject { get; set; }

		[JsonProperty("latitude")]
		public string Latitude { get; set; }

		[JsonProperty("longitude")]
		public string Longitude { get; set; }

		[JsonProperty("custom_fields")]
		public List<CustomFieldItem> CustomFields { get; set; }
	}
}
