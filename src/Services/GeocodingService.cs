/*
 * Turns a coordinate pair into candidate postal addresses by reverse geocoding through
 * Xamarin.Essentials and copying each placemark's fields into an Address.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineRio.Models;
using Xamarin.Essentials;

namespace BrineRio.Services
{
    public class GeocodingService : IGeocodingService
    {
        public async Task<IEnumerable<Address>> GetPlacesAsync(Coordinates location)
        {
            var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
            // Street number and street are joined and trimmed, so a placemark with no number gives
            // just the street name. Address2 and Address3 stay null, so AddressFormatted leaves
            // them out. ToList runs the projection once.
            return placemarks.Select(p => new Address
            {
                Address1 = $"{p.SubThoroughfare} {p.Thoroughfare}".Trim(),
                City = p.Locality,
                County = p.SubAdminArea,
                State = p.AdminArea,
                PostalCode = p.PostalCode,
                CountryCode = p.CountryCode,
                Location = new Coordinates { Latitude = p.Location.Latitude, Longitude = p.Location.Longitude },
            }).ToList();
        }
    }
}
