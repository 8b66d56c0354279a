/*
 * Holds the header name used to send the API key.
 */
namespace BrineRio.Services
{
	internal static class ServiceConstants
	{
		internal const string ApiKeyHeaderName = "key";
	}
}
