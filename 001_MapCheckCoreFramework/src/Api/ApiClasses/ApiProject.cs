/*
 * Fetches the project list and returns it with the HTTP status in StatusCod, or
 * InternalServerError when no response or body arrives; the Async form runs the same call through
 * Task.Run.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using System.Threading.Tasks;
using MapCheck.Core.Framework.Api.Models;

namespace MapCheck.Core.Framework.Api.ApiClasses
{
    public class ApiProject
    {
        /// <summary>
        /// Получаем обекты проекта
        /// </summary>
        /// <returns></returns>
        public Task<IssueProjectsModel> GetProgectsAsync(int offset = 0, int limit = 0)
            => Task.Run(() => GetProgects(offset, limit));
        public IssueProjectsModel GetProgects(int offset = 0, int limit = 0)
        {
            string url = "https://inspections.example/projects.json";
            // A limit of 0, the default, sends no paging parameters, so offset is ignored; limit
            // 20 with offset 40 gives ?limit=20&offset=40.
            if (limit != 0)
                url += $"?limit={ limit }&offset={ offset }";

            var res = ApiClient.GetBaseReuest(url, Method.GET, null, null, null);
            if (res == null || string.IsNullOrEmpty(res.Content))
                return new IssueProjectsModel { StatusCod = HttpStatusCode.InternalServerError };
            var data = JsonConvert.DeserializeObject<IssueProjectsModel>(res.Content);
            data.StatusCod = res.StatusCode;

            return data;
        }
    }
}
