/*
 * Models for an issue fetched together with its files. IssueAttachmentsModel wraps the issue
 * object, which adds attachment records and upload references to IssueModel. UploadModel is also
 * the file shape referenced from AddModel and ChekupBarrierModel when those requests are
 * serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MapCheck.Core.Framework.Api.Models
{

	[JsonObject]
	public class IssueAttachmentsModel
	{
		[JsonProperty("issue")]
		public IssueAttachments IssueAttachments { get; set; }

		/// <summary>
		/// JsonIgnore excludes this from serialization, so it keeps its default unless code sets it
		/// after deserializing.
		/// </summary>
		[JsonIgnore]
		public System.Net.HttpStatusCode StatusCod { get; set; }
	}


	/// <summary>
	/// Inherits every IssueModel field, so the same issue JSON binds here, with attachments and
	/// uploads added on top.
	/// </summary>
	[JsonObject]
	public class IssueAttachments : IssueModel
	{
		[JsonProperty("attachments")]
		public List<AttachmentModel> Attachments { get; set; }

		[JsonProperty("uploads")]
		public List<UploadModel> Uploads { get; set; }
	}

	/// <summary>
	/// All four fields carry JsonProperty keys, Path included, so each one is written whenever this
	/// object is serialized into a request.
	/// </summary>
	[JsonObject]
	public class UploadModel
	{
		/// <summary>
		/// Token
		/// </summary>
		[JsonProperty("token")]
		public string Token { get; set; }

		/// <summary>
		/// FileName
		/// </summary>
		[JsonProperty("filename")]
		public string FileName { get; set; }

		/// <summary>
		/// Content Type
		/// </summary>
		[JsonProperty("content_type")]
		public string ContentType { get; set; }

		/// <summary>
		/// Путь к файлу
		/// </summary>
		[JsonProperty("path")]
		public string Path { get; set; }
	}


	[JsonObject]
	public class AttachmentModel
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("filename")]
		public string Filename { get; set; }

		[JsonProperty("filesize")]
		public int FileSize { get; set; }

		[JsonProperty("content_type")]
		public string ContentType { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("content_url")]
		public string ContentUrl { get; set; }

		[JsonProperty("thumbnail_url")]
		public string ThumbnailUrl { get; set; }

		/// <summary>
		/// Null when the JSON sends no author object.
		/// </summary>
		[JsonProperty("author")]
		public Author Author { get; set; }

		[JsonProperty("created_on")]
		public string Created { get; set; }
	}

	[JsonObject]
	public class Author
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}




}
