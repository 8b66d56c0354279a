/*
 * A plain latitude and longitude pair, used by the geolocation and geocoding services and by Sub.
 */
namespace BrineRio.Models
{
    public class Coordinates
    {
        public  double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
