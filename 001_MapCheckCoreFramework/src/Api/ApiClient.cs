/*
 * Sends HTTP requests through one RestClient that every ApiClient instance shares, and the static
 * GetBaseReuest builds each request from a URL, a method, optional parameters, headers and a body.
 * Creating an ApiClient makes one instance of each of the five endpoint wrappers. SetUser sets
 * basic-auth credentials on the shared client. Every later request then uses those credentials,
 * whichever instance made the call, and static calls use them too.
 */
using MapCheck.Core.Framework.Api.ApiClasses;
using RestSharp;
using RestSharp.Authenticators;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MapCheck.Core.Framework.Api
{
    public class ApiClient
    {
        private const string Http = "https://";
        private const string BaseHost = "tracker.sitecheck.example";
        public const string BaseUrl = Http + BaseHost;
        /// <summary>
        /// The client is static, so the authenticator set by SetUser stays in place across
        /// instances and calls until SetUser runs again. BaseHost is set to the host part of
        /// BaseUrl.
        /// </summary>
        private static readonly RestClient Client = new RestClient(BaseUrl) { BaseHost = BaseHost };

        public string Login { get; private set; }
        public string Password { get; private set; }

        public ApiUser User;
        public ApiUpload Upload;
        public ApiProject Project;
        public ApiIssue Issue;
        public ApiCheckup Chechup;

        public ApiClient() : base()
        {
            Init();
        }

        private void Init()
        {
            User = new ApiUser();
            Upload = new ApiUpload();
            Project = new ApiProject();
            Issue = new ApiIssue();
            Chechup = new ApiCheckup();
        }

        /// <summary>
        /// Установить пользователя
        /// </summary>
        public void SetUser(string login, string password)
        {
            Password = password;
            Login = login;
            // Authentication is cleared only when both login and password are null or empty. If
            // only one is empty, basic auth is still sent; for example, login "a" with an empty
            // password sends credentials.
            Client.Authenticator = string.IsNullOrEmpty(Login) && string.IsNullOrEmpty(Password) ? null : new HttpBasicAuthenticator(login, password);
        }
        /// <summary>
        /// Базовый запрос
        /// </summary>
        /// <param name="url">Куда</param>
        /// <param name="method">метод</param>
        /// <param name="parametrs">параметры</param>
        /// <param name="headers">заголовки</param>
        /// <param name="dataModel">данные отпр</param>
        public static IRestResponse GetBaseReuest(string url, Method method, List<Params> parametrs = null, List<Params> headers = null, DataModel dataModel = null)
        {
            // Any exception thrown while building or executing the request becomes a null return,
            // so callers must check for null as well as for the response status.
            try
            {
                // MAPCHECK_SERVER, when set, takes the place of the url's scheme and host; the path stays.
                var server = System.Environment.GetEnvironmentVariable("MAPCHECK_SERVER");
                if (!string.IsNullOrEmpty(server))
                    url = Regex.Replace(url, "^[a-z]+://[^/]+", server.TrimEnd('/'));
                var request = new RestRequest(url, method);
                request.AddHeader("Cache-Control", "no-cache");
                if (headers != null)
                {
                    foreach (Params value in headers)
                    {
                        request.AddHeader(value.Key, value.Value);
                    }
                }

                if (parametrs != null)
                {
                    foreach (Params value in parametrs)
                    {
                        // Each pair is added without a parameter type, so RestSharp decides from
                        // the HTTP method whether it goes in the query string or the form body.
                        request.AddParameter(value.Key, value.Value);
                    }
                }

                if (dataModel != null)
                {
                    // Data wins when both are set; the File bytes are sent only when Data is null
                    // or empty. ContentType is passed as the parameter name, and RestSharp uses
                    // that name as the content type of a RequestBody parameter.
                    if (string.IsNullOrEmpty(dataModel.Data))
                    {
                        request.AddParameter(dataModel.ContentType, dataModel.File, ParameterType.RequestBody);
                    }
                    else
                    {
                        request.AddParameter(dataModel.ContentType, dataModel.Data, ParameterType.RequestBody);
                    }
                }

                return Client.Execute(request);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A key and value pair that GetBaseReuest uses both for headers and for request
        /// parameters.
        /// </summary>
        public class Params
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        /// <summary>
        /// The request body for GetBaseReuest: either text in Data or raw bytes in File, sent with
        /// ContentType.
        /// </summary>
        public class DataModel
        {
            public string ContentType { get; set; }
            public string Data { get; set; }
            public byte[] File { get; set; }
        }
    }
}
