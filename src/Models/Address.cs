using System;
using System.Linq;

namespace BrineRio.Models
{
    /// <summary>
    /// A postal address found for a location; submissions are grouped by AddressFormatted.
    /// </summary>
    public class Address
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
        public Coordinates Location { get; set; }

        /// <summary>
        /// The address on one line, e.g. "55 Trinity Ave SW, Atlanta, GA 30303"; empty parts are left out.
        /// </summary>
        public string AddressFormatted => String.Join(", ", new[] { Address1, Address2, Address3, City, $"{State} {PostalCode}".Trim() }
            .Where(part => !String.IsNullOrWhiteSpace(part)));
    }
}
