/*
 * Maps a date and time to an image, returned as a string.
 */
namespace BrineRio.Services
{
	public interface ITimeOfDayImageService
	{
		string GetImageForDateTime(System.DateTime dateTime);
	}
}
