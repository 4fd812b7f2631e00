/*
 * Checks a login and password by sending them as an HTTP Basic Authorization header to the
 * current-user endpoint, returning the parsed user data with the response status.
 */
using MapCheck.Core.Framework.Api.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Api.ApiClasses
{
    public class ApiUser
    {
        public Task<UserDataModel> GetUserInfoAsync(string login, string password)
            => Task.Run(() => GetUserInfo(login, password));
        public UserDataModel GetUserInfo(string login, string password)
        {
            var param = new List<ApiClient.Params>
            {
                new ApiClient.Params{ Key = "Authorization", Value = "Basic " + Base64Encode(login + ":" + password) }
            };

            var res = ApiClient.GetBaseReuest("https://inspections.example/api_checkups/user_current_data.json", Method.GET, null, param, null);
            // The checks run in order: no response maps to InternalServerError, while an empty
            // body keeps the server's own status, so a rejection such as 401 with no body is
            // reported as 401.
            if (res == null)
                return new UserDataModel { StatusCod = HttpStatusCode.InternalServerError };
            if (string.IsNullOrEmpty(res.Content))
                return new UserDataModel { StatusCod = res.StatusCode };
            UserDataModel data;
            try
            {
                data = JsonConvert.DeserializeObject<UserDataModel>(res.Content);
            }
            catch (JsonException)
            {
                // A body that is not JSON, such as an error page, keeps the real status too.
                return new UserDataModel { StatusCod = res.StatusCode };
            }
            data.StatusCod = res.StatusCode;
            return data;
        }

        // Кодирование в Base64
        private string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
    }
}
