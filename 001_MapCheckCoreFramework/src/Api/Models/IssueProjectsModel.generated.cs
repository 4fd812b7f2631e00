/*
 * Paged project list: the projects array alongside total_count, offset and limit. Each project
 * carries its custom fields and, where present, a parent reference. StatusCod stays outside the
 * JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class IssueProjectsModel
	{
		[JsonProperty("projects")]
		public List<ProjectModel> Progects { get; set; }

		[JsonProperty("total_count")]
		public int Count { get; set; }

		[JsonProperty("offset")]
		public int OffSet { get; set; }

		[JsonProperty("limit")]
		public int Limit { get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}



	[JsonObject]
	public class ProjectModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("identifier")]
		public string Identifer { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		/// <summary>
		/// Null when the JSON has no parent object or sends null.
		/// </summary>
		[JsonProperty("parent")]
		public Parent Parent { get; set; }

		[JsonProperty("status")]
		public int Status { get; set; }

		[JsonProperty("custom_fields")]
		public List<CustomFieldItem> CustomFields { get; set; }

		/// <summary>
		/// Timestamps stay as the raw strings from the JSON.
		/// </summary>
		[JsonProperty("created_on")]
		public string Created { get; set; }

		[JsonProperty("updated_on")]
		public string Updated { get; set; }

	}

	[JsonObject]
	public class Parent
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}
}
