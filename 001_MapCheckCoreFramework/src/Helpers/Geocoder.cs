/*
 * Looks up addresses near a latitude and longitude through a REST geolocation endpoint and maps
 * the JSON answer onto AdressRsp, AdressModel and Data objects. GetAdressByCoordinate builds the
 * full request URL and lets the MAPCHECK_SERVER environment variable replace its scheme and host.
 * It then adds token and Accept headers and runs the request synchronously inside Task.Run. Only a
 * response with status OK is deserialized; every other status gives null.
 */
using MapCheck.Core.Framework.Helpers.Models;

using Newtonsoft.Json;

using RestSharp;

using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MapCheck.Core.Framework.Helpers
{
    public class Geocoder
    {

        private const string ApiKey = "YOUR_API_KEY";
        private const string Http = "https://";
        private const string BaseHost = "suggestions.dadata.ru";
        private const string BaseUrl = Http + BaseHost;

        public static Task<AdressRsp> GetAdressByCoordinate(double latitude, double longitude)
        {
            return Task.Run(() =>
            {
                var client = new RestClient(BaseUrl);
                client.BaseHost = BaseHost;
                // Coordinates are formatted with the current culture's ToString, so a comma
                // decimal separator is replaced: 55.75 printed as "55,75" becomes "55.75" in the
                // query.
                var request = new RestRequest(

                                    Http

                                    + BaseHost
                                    + "/suggestions/api/4_1/rs/geolocate/address?"
                                      + "lat=" + latitude.ToString().Replace(",", ".")
                                      + "&lon=" + longitude.ToString().Replace(",", ".")

                    , Method.GET);
                // MAPCHECK_SERVER, when set, takes the place of the url's scheme and host; the path stays.
                var server = System.Environment.GetEnvironmentVariable("MAPCHECK_SERVER");
                if (!string.IsNullOrEmpty(server))
                    request.Resource = Regex.Replace(request.Resource, "^[a-z]+://[^/]+", server.TrimEnd('/'));

                request.AddHeader("Authorization", "Token " + ApiKey);
                request.AddHeader("Accept", "application/json");

                var response = client.Execute(request);

                AdressRsp adressRsp;

                // Any status other than OK leaves adressRsp null, so callers must handle a null
                // result.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    adressRsp = JsonConvert.DeserializeObject<AdressRsp>(response.Content);
                }
                else
                {
                    adressRsp = null;
                }

                return adressRsp;
            });
        }

    }

    [JsonObject]
    public class AdressRsp
    {
        /// <summary>
        /// Maps the JSON array named suggestions; the list stays null when that field is absent.
        /// </summary>
        [JsonProperty("suggestions")]
        public System.Collections.Generic.List<AdressModel> Adresses { get; set; }
    }

    [JsonObject]
    public class AdressModel
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("unrestricted_value")]
        public string UnrestrictedValue { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }

    }

    [JsonObject]
    public class Data
    {
        [JsonProperty("geo_lat")]
        public string Latitude { get; set; }

        [JsonProperty("geo_lon")]
        public string Longitude { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("settlement")]
        public string Locality { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("area")]
        public string Area { get; set; }

        [JsonProperty("fias_id")]
        public string FiasId { get; set; }

        /// <summary>
        /// Ignored by JSON reading and writing, so it stays 0 after deserialization.
        /// </summary>
        [JsonIgnore]
        public double Distance { get; set; }
    }

}
