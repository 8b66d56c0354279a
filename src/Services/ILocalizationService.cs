/*
 * Reads and sets the current culture and translates resource names into text.
 */
using System.Globalization;

namespace BrineRio.Services
{
	public interface ILocalizationService
	{
		CultureInfo GetCurrentCultureInfo();

		void SetLocale(CultureInfo cultureInfo);

		string Translate(string resourceName);
	}
}
