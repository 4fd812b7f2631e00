/*
 * Holds a version string read from the JSON. StatusCod is JSON-ignored and must be set outside
 * deserialization.
 */
using System;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{

	[JsonObject]
	public class UpdateAppModel
	{

		[JsonProperty("version")]
		public string Version { get; set; }

		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}

}
