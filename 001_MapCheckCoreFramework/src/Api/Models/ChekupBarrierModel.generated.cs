using System.Collections.Generic;
using Newtonsoft.Json;
namespace MapCheck.Core.Framework.Api.Models
{
	/// <summary>
	/// Obstacle report; the checkup object carries the position and the flags, and attachments go
	/// alongside it.
	/// </summary>
	[JsonObject]
	public class ChekupBarrierModel
	{
		[JsonProperty("issue_id")]
		public int IssueId { get; set; }

		[JsonProperty("checkup")]
		public Chechup Chechup { get; set; }

		[JsonProperty("barrier_attachments")]
		public List<UploadModel> Attachments { get; set; }
	}

	[JsonObject]
	public class Chechup
	{
		/// <summary>
		/// Coordinates travel as strings, so no number formatting or culture is applied to them
		/// here.
		/// </summary>
		[JsonProperty("latitude")]
		public string Latitude { get; set; }

		[JsonProperty("longitude")]
		public string Longitude { get; set; }

		/// <summary>
		/// barrier_to_remove
		/// </summary>
		[JsonProperty("event_type")]
		public string EventType { get; set; } = "barrier_to_remove";

		/// <summary>
		/// true, если препятствие устранено, false, если не устранено, а надо устранить
		/// </summary>
		[JsonProperty("removal_required")]
		public string RemovalRequired { get; set; } = "false";

		[JsonProperty("created_in_mobile")]
		public string CreateInMobile { get; set; }

		/// <summary>
		/// Имя водителя
		/// </summary>
		[JsonProperty("driver_name")]
		public string DriverName { get; set; }

		/// <summary>
		/// Комментарий об устранении препятствия
		/// </summary>
		[JsonProperty("barrier_comment")]
		public string BarrierComment { get; set; }
	}
}
