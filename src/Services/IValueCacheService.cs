/*
 * Typed save and load of DateTime, string and bool values under string keys; every Load overload
 * also takes a fallback default.
 */
using System;

namespace BrineRio.Services
{
	public interface IValueCacheService
	{
        void Save(string key, DateTime value);
        void Save(string key, string value);
        void Save(string key, bool value);
        DateTime Load(string key, DateTime defaultValue);
        string Load(string key, string defaultValue);
        bool Load(string key, bool defaultValue);
    }
}
