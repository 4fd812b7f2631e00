/*
 * Reads the token nested under upload in the response body. StatusCod is excluded from the JSON by
 * JsonIgnore.
 */
using Newtonsoft.Json;
namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class UploadPhotoModel
	{
		[JsonProperty("upload")]
		public TokenModel Upload{ get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}



	[JsonObject]
	public class TokenModel
	{
		[JsonProperty("token")]
		public string Token{ get; set; }
	}
}
