/*
 * Turns a coordinate pair into zero or more addresses, asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrineRio.Models;

namespace BrineRio.Services
{
	public interface IGeocodingService
	{
        Task<IEnumerable<Address>> GetPlacesAsync(Coordinates location);
    }
}
