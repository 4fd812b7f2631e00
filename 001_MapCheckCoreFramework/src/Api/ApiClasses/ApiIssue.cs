/*
 * Wraps the issue endpoints of the inspections service: updating an issue, reading one by id,
 * listing issues by page or by a coordinate window, and creating one. Each synchronous method
 * builds a URL, and for writes a JSON body, then sends it through ApiClient.GetBaseReuest. It
 * returns a model whose StatusCod holds the HTTP status, and a null response or empty body becomes
 * InternalServerError. Every Async twin only runs the synchronous call through Task.Run, so an
 * exception shows up as a faulted task. The read methods strip the fixed region prefix from
 * subjects.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using MapCheck.Core.Framework.Api.Models;
using System;
using RestSharp;
using System.Net;

namespace MapCheck.Core.Framework.Api.ApiClasses
{
    public class ApiIssue
    {
        /// <summary>
        /// Изменить объект инспектирования
        /// </summary>
        /// <returns></returns>
        public Task<HttpStatusCode> UpdateObgectInspectorAsync(IssueAttachmentsModel model)
            => Task.Run(() => UpdateObgectInspector(model));
        /// <summary>
        /// Serializes the whole model and PUTs it to the issue addressed by
        /// model.IssueAttachments.Id, returning only the status code; there is no try block, so
        /// request or serialization errors reach the caller.
        /// </summary>
        public HttpStatusCode UpdateObgectInspector(IssueAttachmentsModel model)
        {
            var body = new ApiClient.DataModel
            {
                Data = JsonConvert.SerializeObject(model),
                ContentType = "application/json"
            };
            var res = ApiClient.GetBaseReuest($"https://inspections.example/issues/{ model.IssueAttachments.Id }.json", Method.PUT, null, null, body);
            return res.StatusCode;
        }

        /// <summary>
        /// Получить объекты инспекторования по географическим координатам
        /// </summary>
        /// <returns></returns>
        public Task<IssuePositionModel> GetListIssueByGeoPositionAsync(double lat, double lon, double delLat, double delLon, string filterAssignTo)
            => Task.Run(() => GetListIssueByGeoPosition(lat, lon, delLat, delLon, filterAssignTo));
        public IssuePositionModel GetListIssueByGeoPosition(double lat, double lon, double delLat, double delLon, string filterAssignTo)
        {
            // double.ToString follows the current culture, so under a comma-decimal culture
            // 54,7312 is produced; the Replace turns it into 54.7312 for the query string.
            var la = lat.ToString().Replace(",", ".");
            var lo = lon.ToString().Replace(",", ".");
            var dla = delLat.ToString().Replace(",", ".");
            var dlo = delLon.ToString().Replace(",", ".");

            // filterAssignTo is appended verbatim after the last parameter, so it must carry its
            // own leading &; null or empty adds nothing.
            var res = ApiClient.GetBaseReuest($"https://inspections.example/coordinate_issues?latitude={ la }&longitude={ lo }&latitudeDelta={ dla }&longitudeDelta={ dlo }{filterAssignTo}", Method.GET, null, null, null);

            if (res == null || string.IsNullOrEmpty(res.Content))
                return new IssuePositionModel { StatusCod = HttpStatusCode.InternalServerError };
            // Overwriting StatusCod with the real HTTP status lets a JSON error body still report
            // its status; a body that fails to parse throws out of this method.
            var data = JsonConvert.DeserializeObject<IssuePositionModel>(res.Content);
            data.StatusCod = res.StatusCode;
            // Every item's subject loses the region prefix; subjects without it stay unchanged.
            foreach (var item in data.Items)
                item.Subject = item.Subject.Replace("респ Башкортостан, ", "");
            return data;
        }

        /// <summary>
        /// Добавить новый объект инспектирования
        /// </summary>
        /// <returns></returns>
        public Task<AddIssueModel> AddNewIssueAsync(AddIssueModel model)
            => Task.Run(() => AddNewIssue(model));
        public AddIssueModel AddNewIssue(AddIssueModel model)
        {
            var body = new ApiClient.DataModel
            {
                Data = JsonConvert.SerializeObject(model),
                ContentType = "application/json"
            };

            var res = ApiClient.GetBaseReuest($"https://inspections.example/issues.json", Method.POST, null, null, body);
            if (res == null || string.IsNullOrEmpty(res.Content))
                return new AddIssueModel { StatusCod = HttpStatusCode.InternalServerError };

            var data = JsonConvert.DeserializeObject<AddIssueModel>(res.Content);
            data.StatusCod = res.StatusCode;
            return data;
        }

        /// <summary>
        /// Получить объект инспектирования по ID
        /// </summary>
        /// <returns></returns>
        public Task<IssueAttachmentsModel> GetIssueByIdAsync(int id)
            => Task.Run(() => GetIssueById(id));
        public IssueAttachmentsModel GetIssueById(int id)
        {
            var url = $"https://inspections.example/issues/{id}.json?include=attachments";
            // Any exception in the request or parsing, such as a response lacking IssueAttachments
            // or Subject, is dropped and ends in the InternalServerError result below.
            try
            {
                var res = ApiClient.GetBaseReuest(url, Method.GET, null, null, null);
                if (res == null || string.IsNullOrEmpty(res.Content))
                    return new IssueAttachmentsModel { StatusCod = HttpStatusCode.InternalServerError };

                var data = JsonConvert.DeserializeObject<IssueAttachmentsModel>(res.Content);
                data.IssueAttachments.Subject = data.IssueAttachments.Subject.Replace("респ Башкортостан, ", "");
                data.StatusCod = res.StatusCode;
                return data;
            }
            catch (Exception)
            {
            }
            return new IssueAttachmentsModel { StatusCod = HttpStatusCode.InternalServerError };
        }

        /// <summary>
        /// Получить список объектов инспектирования
        /// </summary>
        /// <param name="limit">Кол-во возвращаемых объектов</param>
        /// <param name="pageNuber">Номер страницы</param>
        /// <param name="status">0 - не выгружен, 1 - выгружен, 2 - ошибка выгрузки, -1 - все</param>
        /// <param name="filter">Фильтер по номеру объекта или по местоположению</param>
        /// <param name="sort">Направление сортировки по дате создания</param>
        /// <param name="projectId">ID проекта. -1 - все</param>
        /// <returns></returns>
        public Task<IssuesModel> GetListIssuesAsync(int limit, int pageNuber, int status = 0, string filter = null, string sort = null, int projectId = -1, string filterAssignTo = null, string filterExport = null)
            => Task.Run(() => GetListIssues(limit, pageNuber, status, filter, sort, projectId, filterAssignTo, filterExport));
        public IssuesModel GetListIssues(int limit, int pageNuber, int status = 0, string filter = null, string sort = null, int projectId = -1, string filterAssignTo = null, string filterExport = null)
        {
            // -1 sends the wildcard status_id=*; any other value, e.g. 2, is sent as status_id=2.
            var stat = status == -1 ? "*" : status.ToString();
            // Only the exact string :desc gives descending creation order; null or any other value
            // leaves sort=created_on.
            var sortStr = sort == ":desc" ? ":desc" : string.Empty;

            string url = $"https://inspections.example/api_checkups_issues?sort=created_on{sortStr}&status_id={ stat }";
            if (!string.IsNullOrEmpty(filter))
                url += IsDigitsOnly(filter) ? $"&issue_id={ filter }" : $"&subject=~{ Uri.EscapeDataString(filter) }";
            url += $"&offset={ limit }&page_number={ pageNuber }";
            url += projectId == -1 ? string.Empty : $"&project_id={ projectId }";
            url += string.IsNullOrEmpty(filterExport) ? string.Empty : $"&to_remove_today={ filterExport }";
            // Only emptiness matters here: any non-empty filterAssignTo adds assigned_to_id=me,
            // unlike the coordinate query, which appends the string itself.
            url += string.IsNullOrEmpty(filterAssignTo) ? string.Empty : $"&assigned_to_id=me";

            try
            {
                var res = ApiClient.GetBaseReuest(url, Method.GET, null, null, null);
                if (res == null || string.IsNullOrEmpty(res.Content))
                    return new IssuesModel { StatusCod = HttpStatusCode.InternalServerError };
                var data = JsonConvert.DeserializeObject<IssuesModel>(res.Content);
                foreach(var el in data.Issues)
                {
                    el.Subject = el.Subject.Replace("респ Башкортостан, ", "");
                }
                data.StatusCod = res.StatusCode;
                return data;
            }
            catch (Exception e)
            {
                // Unlike GetIssueById, the exception is written to the console before
                // InternalServerError is returned.
                Console.WriteLine(e);
                return new IssuesModel { StatusCod = HttpStatusCode.InternalServerError };
            }
        }

        // Проверяем, является ли строка числом
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
                if (c < '0' || c > '9')
                    return false;
            return true;
        }
    }
}
