/*
 * Issue list response, plus the issue record that IssueAttachments extends. The list carries
 * total_count, offset and limit, and also a separate pagination object, so paging data can come in
 * either form. Each issue names related entities through ModelItem id and name pairs. It also
 * holds custom fields, role ids, a remove-today flag and its timestamps as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class IssuesModel
	{
		[JsonProperty("issues")]
		public List<IssueModel> Issues { get; set; }

		[JsonProperty("total_count")]
		public int TotalCount { get; set; }

		[JsonProperty("offset")]
		public int Offset { get; set; }

		[JsonProperty("limit")]
		public int Limit { get; set; }

	    /// <summary>
	    /// Null if the response has no pagination block, in which case only the flat paging fields
	    /// are filled.
	    /// </summary>
	    [JsonProperty("pagination")]
	    public PaginationModel Paginator { get; set; }

        [JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
    }

	[JsonObject]
	public class IssueModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("project")]
		public ModelItem Progect { get; set; }

		[JsonProperty("tracker")]
		public ModelItem Tracker { get; set; }

		/// <summary>
		/// Both a bare status_id and a status object are mapped. Either can be missing from a given
		/// payload, leaving 0 or null.
		/// </summary>
		[JsonProperty("status_id")]
		public int StatusId { get; set; }

		[JsonProperty("status")]
		public ModelItem Status { get; set; }

		[JsonProperty("priority")]
		public ModelItem Priority { get; set; }

		[JsonProperty("author")]
		public ModelItem Author { get; set; }

		/// <summary>
		/// Null when the JSON omits assigned_to or sends null.
		/// </summary>
		[JsonProperty("assigned_to")]
		public ModelItem AssignedTo { get; set; }

		[JsonProperty("subject")]
		public string Subject { get; set; }

		[JsonProperty("due_date")]
		public string DueDate { get; set; }

		[JsonProperty("done_ratio")]
		public int DoneRatio { get; set; }

		[JsonProperty("custom_fields")]
		public List<CustomFieldItem> CustomFields { get; set; }
		
		[JsonProperty("created_on")]
		public string CreateOn { get; set; }
		
		/// <summary>
		/// Роли пользователя в проекте
		/// </summary>
		[JsonProperty("role")]
		public Role  Roles{ get; set; }

		/// <summary>
		/// Нужно ли сегодня убирать площадку
		/// </summary>
		[JsonProperty("to_remove_today")]
		public bool  ToRemoveToday{ get; set; }

		[JsonProperty("updated_on")]
		public string  UpdateOn{ get; set; }

		[JsonProperty("last_checkup_time")]
		public string LastCheckupTime { get; set; }

		/// <summary>
		/// JsonIgnore keeps this flag out of both reading and writing, so it is false after every
		/// deserialization until code sets it.
		/// </summary>
		[JsonIgnore]
		public bool IsUpdateOffline { get; set; }
	}


	[JsonObject]
	public class CustomFieldItem
	{
		[JsonProperty("id")]
		public int Id { get; set; }
        
		[JsonProperty("name")]
		public string Name { get; set; }
        
		[JsonProperty("multiple")]
		public bool Multiple { get; set; }

		/// <summary>
		/// Typed as object, so the value may come back as a string, a number, an array or null,
		/// depending on the field.
		/// </summary>
		[JsonProperty("value")]
		public  object Value { get; set; }
	}
	
	[JsonObject]
	public class Role
	{
		[JsonProperty("ids")]
		public List<int> Ids { get; set; }
	}
	
	[JsonObject]
	public class ModelItem
	{
		/// <summary>
		/// Nullable, so an item whose id is null deserializes with Id null instead of throwing.
		/// </summary>
		[JsonProperty("id")]
		public int? Id { get; set; }
        
		[JsonProperty("name")]
		public string Name { get; set; }
	}

}
