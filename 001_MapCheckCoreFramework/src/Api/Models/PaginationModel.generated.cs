/*
 * Paging block nested in IssuesModel: the issue total, offset, page count and current page number,
 * as the server reports them.
 */
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class PaginationModel
	{
		[JsonProperty("issues_count")]
		public int IssuesCount { get; set; }

		[JsonProperty("offset")]
		public int Offset { get; set; }

		[JsonProperty("pages_count")]
		public int PageCount { get; set; }

		[JsonProperty("page_number")]
		public int PageNumber { get; set; }

	}
}
