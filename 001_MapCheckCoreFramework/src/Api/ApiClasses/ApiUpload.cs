/*
 * Uploads a raw byte array as an application/octet-stream POST and returns the parsed upload
 * response with the HTTP status, or InternalServerError when no response or body comes back; the
 * Async form wraps it in Task.Run.
 */
using MapCheck.Core.Framework.Api.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Api.ApiClasses
{
    public class ApiUpload
    {
        /// <summary>
        /// Загружаем файл
        /// </summary>
        /// <returns></returns>
        public Task<UploadPhotoModel> UploadFileAsync(byte[] file)
            => Task.Run(() => UploadFile(file));
        public UploadPhotoModel UploadFile(byte[] file)
        {
            // File carries the bytes directly and Data stays unset, so no JSON serialization takes
            // place for this request.
            var body = new ApiClient.DataModel
            {
                ContentType = "application/octet-stream",
                File = file
            };

            var res = ApiClient.GetBaseReuest($"https://inspections.example/uploads.json", Method.POST, null, null, body);
            if (res == null || string.IsNullOrEmpty(res.Content))
                return new UploadPhotoModel { StatusCod = HttpStatusCode.InternalServerError };

            var data = JsonConvert.DeserializeObject<UploadPhotoModel>(res.Content);
            // The server's own status, so a rejected upload is not taken for a created one.
            data.StatusCod = res.StatusCode;
            return data;
        }
    }
}
