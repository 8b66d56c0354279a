/*
 * An async lookup that returns an image as a string for a city, with an optional cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrineRio.Services
{
	public interface IImageService
	{
		Task<string> GetImageAsync(string city, string BrineRio, CancellationToken cancellationToken = default);
	}
}
