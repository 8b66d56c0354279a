/*
 * Keeps every Sub in one in-memory list and mirrors it to DataStore.json in the app data folder as
 * a JSON array. The constructor starts loading at once and exposes that work as Initialization, so
 * callers should await it before trusting the list. Add and Delete change the list under
 * _itemsLock and then rewrite the whole file through SaveAsync. Update changes only memory.
 * Loading rebuilds each thumbnail path and turns uploads left InProgress into errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Essentials;
using BrineRio.Models;
using BrineRio.Utils;
using BrineRio.Views;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace BrineRio.Services
{
    internal class SubmissionDataStore : IDataStore<Sub>
    {
        public Task Initialization { get; private set; }

        private readonly string _dataStorePath = FileSystem.AppDataDirectory + "/DataStore.json";
        /// <summary>
        /// Each load that finds the file replaces this list rather than refilling it, so references
        /// handed out earlier keep the old list.
        /// </summary>
        private List<Sub> items;
        // Held while the list changes and while it is written, so a save never sees the list
        // mid-change and two saves never open the file together.
        private readonly object _itemsLock = new object();

        public SubmissionDataStore()
        {
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            // This is set before the first await, so items is non-null as soon as the constructor
            // returns, though it stays empty until loading ends.
            items = new List<Sub>();

            await LoadAsync();
        }

        public Task<bool> SaveAsync()
        {
            // The write runs in the background; the returned task ends with it, true once it is
            // written, and faults when the write fails.
            return Task.Run(() =>
            {
                // File.CreateText truncates any earlier file, so every save rewrites all items
                // from scratch.
                lock (_itemsLock)
                using (StreamWriter file = File.CreateText(_dataStorePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(file, items);
                }
                return true;
            });
        }

        private Task<bool> LoadAsync()
        {
            // With no file yet, the list keeps what it holds and the load reports success.
            if (!File.Exists(_dataStorePath))
            {
                return Task.FromResult(true);
            }

            // The list is cleared on the calling thread before the background read, so readers see
            // it empty until the new list is assigned.
            items.Clear();

            return Task.Run<bool>(() =>
            {
                using (StreamReader file = File.OpenText(_dataStorePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // This deserializes into a new list. JsonIgnore members such as Thumbnail come
                    // back null and are rebuilt below.
                    items = (List<Sub>)serializer.Deserialize(file, typeof(List<Sub>));
                    // A file holding only JSON null yields null here, which is replaced by an
                    // empty list.
                    if (items == null)
                    {
                        items = new List<Sub>();
                    }
                    else
                    {
                        String appDataDir = FileSystem.AppDataDirectory;

                        foreach (var item in items)
                        {
                            // This is the path SubmissionPackagingService writes thumbnails to;
                            // for Id "abc" it is the app data folder, then abc/abc-thumb.jpg.
                            item.Thumbnail = new FileImageSource
                            {
                                File = appDataDir + "/" + item.Id + "/" + item.Id + "-thumb.jpg"
                            };

                            // An item saved mid-upload with no recorded message comes back as
                            // Error with code -1, so it can be retried.
                            if (item.UploadStatus == SubUploadStatus.InProgress && item.FileUploadErrorMessage.IsNullOrEmpty())
                            {
                                item.UploadStatus = SubUploadStatus.Error;
                                item.FileUploadErrorMessage = "Interrupted.  Please retry.";
                                item.FileUploadStatusCode = -1;
                            }
                        }
                    }

                    return true;
                }
            });
        }

        public async Task<bool> AddItemAsync(Sub item)
        {
            lock (_itemsLock)
                items.Add(item);

            return await SaveAsync();
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            // If no item has this id, oldItem is null, Remove changes nothing, and the file is
            // still rewritten. When ids repeat, only the first match is removed.
            var oldItem = items.Where((Sub arg) => arg.Id == id).FirstOrDefault();
            lock (_itemsLock)
                items.Remove(oldItem);

            return await SaveAsync();
        }

        public async Task<Sub> GetItemAsync(string id)
        {
            // Returns null when no item matches; when ids repeat, it returns the first in list
            // order.
            return await Task.FromResult(items.FirstOrDefault(x => x.Id == id));
        }

        public async Task<IEnumerable<Sub>> GetItemsAsync(bool forceRefresh = false)
        {
            // A refresh rereads the file and drops in-memory changes not yet saved, such as those
            // from UpdateItemAsync.
            if (forceRefresh)
            {
                await LoadAsync();
            }

            // Returns the store's own list, not a copy.
            return await Task.FromResult(items);
        }

        public async Task<bool> UpdateItemAsync(Sub item)
        {
            // With an unknown id, nothing is removed and the item is simply appended. A
            // replacement also moves to the end of the list rather than keeping its old position.
            var oldItem = items.Where((Sub arg) => arg.Id == item.Id).FirstOrDefault();
            lock (_itemsLock)
            {
                items.Remove(oldItem);
                items.Add(item);
            }

            // No save happens here; the change reaches the file only with the next Add, Delete or
            // SaveAsync.
            return await Task.FromResult(true);
        }
    }
}
