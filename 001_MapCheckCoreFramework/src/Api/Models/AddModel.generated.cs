/*
 * Request body for creating an issue, serialized with Newtonsoft.Json under the snake_case keys in
 * each attribute. Custom fields can go both on the top-level model and inside the nested issue
 * object, and attached files are sent as upload entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
	public class AddModel
	{

		[JsonProperty("subject")]
		public string Subject { get; set; }

		[JsonProperty("status_id")]
		public int StatusId { get; set; }

		[JsonProperty("due_date")]
		public string DueDate { get; set; }

		[JsonProperty("start_date")]
		public string StartDate { get; set; }

		[JsonProperty("priority_id")]
		public int PriorityId { get; set; }

		[JsonProperty("tracker_id")]
		public int TrackerId { get; set; }

		[JsonProperty("project_id")]
		public int ProjectId { get; set; }

		[JsonProperty("custom_fields")]
		public List<AddCustomFieldItem> CustomFields { get; set; }

		[JsonProperty("issue")]
		public AddIssue Issue { get; set; }

		[JsonProperty("uploads")]
		public List<UploadModel> Uploads { get; set; }
	}

	[JsonObject]
	public class AddCustomFieldItem
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		/// <summary>
		/// Typed as object so one field can carry a string, a number or a list; Json.NET writes
		/// whatever runtime value is set.
		/// </summary>
		[JsonProperty("value")]
		public object Value { get; set; }
	}


	[JsonObject]
	public class AddIssue
	{
		[JsonProperty("custom_fields")]
		public  List<AddCustomFieldItem> CustomFields { get; set; }
	}
}
