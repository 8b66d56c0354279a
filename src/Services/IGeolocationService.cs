/*
 * Supplies the device position, either the last known one or a fresh reading.
 */
using System.Threading.Tasks;
using BrineRio.Models;

namespace BrineRio.Services
{
	public interface IGeolocationService
	{
        Task<Coordinates> GetLastKnownLocationAsync();
        Task<Coordinates> GetLocationAsync();
    }
}
