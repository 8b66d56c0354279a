/*
 * Wraps Xamarin.Essentials geolocation and returns the app's own Coordinates type, either from the
 * cached last fix or from a fresh reading.
 */
using System.Threading.Tasks;
using BrineRio.Models;
using Xamarin.Essentials;

namespace BrineRio.Services
{
    public class GeolocationService : IGeolocationService
    {
        public async Task<Coordinates> GetLastKnownLocationAsync()
        {
            return ToCoordinates(await Geolocation.GetLastKnownLocationAsync());
        }

        public async Task<Coordinates> GetLocationAsync()
        {
            return ToCoordinates(await Geolocation.GetLocationAsync());
        }

        /// <summary>
        /// A null Location from Essentials passes through as null rather than becoming empty
        /// Coordinates.
        /// </summary>
        private static Coordinates ToCoordinates(Location location)
        {
            return location == null ? null : new Coordinates { Latitude = location.Latitude, Longitude = location.Longitude };
        }
    }
}
