/*
 * Async create, read, update and delete contract for items keyed by a string id. Initialization
 * completes once the store has loaded, and SaveAsync writes the current items out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrineRio.Services
{
    public interface IDataStore<T>
    {
        Task Initialization { get; }
        Task<bool> SaveAsync();
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
