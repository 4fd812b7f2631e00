/*
 * Two shapes read from the same issue_statuses key. IssueStatusesModel holds items with only id,
 * name and a closed flag. IssueUserStatusesModel holds items that add position and
 * default_done_ratio. Which shape a response fills depends on the type the caller deserializes
 * into.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class IssueStatusesModel
	{
		[JsonProperty("issue_statuses")]
		public List<StatusIssueItem> IssuesStatuses{ get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}

	[JsonObject]
	public class StatusIssueItem
	{
		[JsonProperty("id")]
		public int Id{ get; set; }
        
		[JsonProperty("name")]
		public string Name{ get; set; }
        
		[JsonProperty("is_closed")]
		public bool IsClosed{ get; set; }
	}


	[JsonObject]
	public class IssueUserStatusModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }
        
		[JsonProperty("name")]
		public string Name { get; set; }
        
		[JsonProperty("is_closed")]
		public bool IsClosed { get; set; }

		[JsonProperty("position")]
		public int Position { get; set; }

		/// <summary>
		/// Read as a string, unlike the integer DoneRatio on IssueModel.
		/// </summary>
		[JsonProperty("default_done_ratio")]
		public string DoneDefaultRation { get; set; }
	}

	[JsonObject]
	public class IssueUserStatusesModel
	{
		[JsonProperty("issue_statuses")]
		public List<IssueUserStatusModel> IssueUserStauses { get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}
}
