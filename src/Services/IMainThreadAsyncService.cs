/*
 * Runs an async function on the main thread and returns its result.
 */
using System;
using System.Threading.Tasks;

namespace BrineRio.Services
{
    public interface IMainThreadAsyncService
    {
        Task<T> RunOnMainThreadAsync<T>(Func<Task<T>> func);
    }
}
