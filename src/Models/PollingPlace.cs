/*
 * Plain data for a polling place: address lines, coordinates and its list of Sub records, with no
 * logic. Desc1 is a public field rather than a property. Sub refers to a PollingPlace, but Sub's
 * JSON leaves that reference out.
 */
using System;
using System.Collections.Generic;

namespace BrineRio.Models
{
    public class PollingPlace
    {
        public PollingPlace()
        {
        }
        public int PollingPlaceId { get; set; }
        public string Comment1 { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }


        public string Country { get; set; }
        public double LocLatDeg { get; set; }
        public double LocLongDeg { get; set; }
        public List<Sub> Subs { get; set; }

        public String Desc1;
    }
}
