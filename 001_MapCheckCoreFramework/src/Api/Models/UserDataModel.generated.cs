/*
 * Deserializes a user record and a role value. The role stays a string, so comparing it with the
 * numeric ids in its summary needs a parse or a string match. StatusCod is JSON-ignored.
 */
using Newtonsoft.Json;
namespace MapCheck.Core.Framework.Api.Models
{
	[JsonObject]
	public class UserDataModel
	{
		[JsonProperty("user")]
		public UserData User { get; set; }
		

		/// <summary>
		/// Регулярный пользователь	1
		/// Администратор	2
		/// Куратор	3
		/// Экипаж	4
		/// </summary>
		[JsonProperty("role")]
		public string RoleId { get; set; }


		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}


	[JsonObject]
	public class UserData
	{
		[JsonProperty("id")]
		public int Id{ get; set; }
		
		[JsonProperty("login")]
		public string Login{ get; set; }
		
		[JsonProperty("firstname")]
		public string FirstName{ get; set; }
		
		[JsonProperty("lastname")]
		public string LastName{ get; set; }
		
		[JsonProperty("email")]
		public string Email{ get; set; }
		
		[JsonProperty("hashed_password")]
		public string HashedPassword{ get; set; }
		
		/// <summary>
		/// The organization key binds to OrganizationName as plain text.
		/// </summary>
		[JsonProperty("organization")]
		public string OrganizationName{ get; set; }
		
	}
}
