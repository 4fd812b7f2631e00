/*
 * Pairs an optional latitude and longitude; either value may be null.
 */
namespace MapCheck.Core.Framework.Helpers.Models
{
    public class LatLonModel
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
