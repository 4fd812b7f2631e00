using System.Net;
using System.Threading.Tasks;
using MapCheck.Core.Framework.Api.Models;
using Newtonsoft.Json;
using RestSharp;

namespace MapCheck.Core.Framework.Api.ApiClasses
{
    public class ApiCheckup
    {
        /// <summary>
        /// Получение последней уборки
        /// </summary>
        public static Task<CheckupModelRsp> GetLastCheckupAsync(int id)
        {
            // Runs the blocking call on a pool thread so the UI thread is not held while waiting
            // on the network.
            return Task.Run(() =>
            {
                return GetLastCheckup(id);
            });
        }
        /// <summary>
        /// Получение последней уборки
        /// </summary>
        public static CheckupModelRsp GetLastCheckup(int id)
        {
            // The server's reply is fetched synchronously; a null reply or an empty body is mapped
            // to InternalServerError so callers always get an object to test.
            var responceData = ApiClient.GetBaseReuest($"https://waste-tracker.example/api_checkups/last_checkup/{id}", Method.GET);

            if (responceData == null || string.IsNullOrEmpty(responceData.Content))
            {
                return new CheckupModelRsp()
                {
                    StatusCod = HttpStatusCode.InternalServerError
                };
            }

            // The body is deserialized whatever the HTTP status, so an error body still yields a
            // model and StatusCod carries the real status.
            var checkup = JsonConvert.DeserializeObject<CheckupModelRsp>(responceData.Content);
            // StatusCod is JsonIgnore, so it is set here after parsing and never comes from the
            // body.
            checkup.StatusCod = responceData.StatusCode;

            return checkup;
        }

        /// <summary>
        /// Уборка содержащей информацию о полезных объёмах оставленных чистыми от всякого мусора (далее - Чистые поля) 
        /// </summary>
        public Task<AddCheckupRps> AddChechupAsync(AddCheckupModel model)
        {
            return Task.Run(() =>
            {
                return AddChechup(model);
            });
        }

        /// <summary>
        /// Уборка содержащей информацию о полезных объёмах оставленных чистыми от всякого мусора (далее - Чистые поля) 
        /// </summary>
        public AddCheckupRps AddChechup(AddCheckupModel model)
        {
            // The whole model is sent as a JSON string; the property names come from the
            // JsonProperty attributes, not the C# names.
            var data = new ApiClient.DataModel()
            {
                Data = JsonConvert.SerializeObject(model),
                ContentType = "application/json"
            };

            // Posts to the same endpoint as the obstacle report; the server tells them apart by
            // the body shape.
            var responceData = ApiClient.GetBaseReuest($"https://waste-tracker.example/api_checkups/checkups.json", Method.POST, dataModel: data);

            if (responceData == null || string.IsNullOrEmpty(responceData.Content))
            {
                return new AddCheckupRps()
                {
                    StatusCod = HttpStatusCode.InternalServerError
                };
            }

            // Empty or missing content gives InternalServerError above; otherwise the parsed reply
            // keeps the real HTTP status.
            var checkup = JsonConvert.DeserializeObject<AddCheckupRps>(responceData.Content);
            checkup.StatusCod = responceData.StatusCode;

            return checkup;
        }

        /// <summary>
        /// Уборка содержащей информацию о полезных объёмах оставленных чистыми от всякого мусора (далее - Чистые поля) 
        /// </summary>
        public Task<AddCheckupRps> AddBarierChechupAsync(ChekupBarrierModel model)
        {
            return Task.Run(() =>
            {
                return AddBarierChechup(model);
            });
        }

        /// <summary>
        /// Уборка содержащей информацию о полезных объёмах оставленных чистыми от всякого мусора (далее - Чистые поля) 
        /// </summary>
        public AddCheckupRps AddBarierChechup(ChekupBarrierModel model)
        {
            var data = new ApiClient.DataModel()
            {
                Data = JsonConvert.SerializeObject(model),
                ContentType = "application/json"
            };

            // Same endpoint as ordinary cleanups; the event_type inside the checkup object marks
            // this as an obstacle report.
            var responceData = ApiClient.GetBaseReuest($"https://waste-tracker.example/api_checkups/checkups.json", Method.POST, dataModel: data);

            if (responceData == null || string.IsNullOrEmpty(responceData.Content))
            {
                return new AddCheckupRps()
                {
                    StatusCod = HttpStatusCode.InternalServerError
                };
            }

            // The reply is parsed as AddCheckupRps, the same shape as a cleanup reply.
            var checkup = JsonConvert.DeserializeObject<AddCheckupRps>(responceData.Content);
            checkup.StatusCod = responceData.StatusCode;

            return checkup;
        }

    }
}
