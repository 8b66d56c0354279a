// Stand-in for Xamarin.Essentials' Geolocation and Geocoding: the position comes from
// STANDIN_LOCATION ("lat,lon"; unset: location is off), the placemarks from places.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// This holds only latitude and longitude, while Xamarin.Essentials' Location also carries
    /// altitude, accuracy and a timestamp.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public static class Geolocation
    {
        /// <summary>
        /// This reads the same setting as GetLocationAsync and throws when it is unset, while
        /// Xamarin.Essentials returns a cached fix, or null when there is none.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();

        public static Task<Location> GetLocationAsync()
        {
            var setting = Environment.GetEnvironmentVariable("STANDIN_LOCATION");
            if (string.IsNullOrWhiteSpace(setting))
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            var parts = setting.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            return Task.FromResult(new Location(parts[0], parts[1]));
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string SubThoroughfare { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string SubAdminArea { get; set; }
        public string AdminArea { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    /// <summary>
    /// The geocoder's stand-in: every place of places.csv beside this assembly, nearest first.
    /// </summary>
    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(Geocoding).Assembly.Location), "places.csv");
            var places = File.ReadAllLines(file).Skip(1).Select(line => line.Split(',')).Select(f => new Placemark
            {
                Location = new Location(double.Parse(f[0], CultureInfo.InvariantCulture), double.Parse(f[1], CultureInfo.InvariantCulture)),
                SubThoroughfare = f[2],
                Thoroughfare = f[3],
                Locality = f[4],
                SubAdminArea = f[5],
                AdminArea = f[6],
                PostalCode = f[7],
                CountryCode = f[8],
            });
            return Task.FromResult<IEnumerable<Placemark>>(places.OrderBy(p =>
                Math.Pow(p.Location.Latitude - latitude, 2) + Math.Pow(p.Location.Longitude - longitude, 2)).ToList());
        }
    }
}
