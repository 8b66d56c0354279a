/*
 * Runs an async function on the UI thread through Xamarin.Forms' Device and hands back its result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRio.Services
{
    public class MainThreadAsyncService : IMainThreadAsyncService
    {
        public Task<T> RunOnMainThreadAsync<T>(Func<Task<T>> func)
        {
            return Device.InvokeOnMainThreadAsync(func);
        }
    }
}
