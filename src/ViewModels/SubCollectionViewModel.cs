/*
 * Groups stored Sub records into SubViewModelGroups by their formatted address, for a grouped
 * list. InitAsync resolves the data store, waits for it to initialize and loads every Sub through
 * the busy-guarded load, which clears and rebuilds the groups. AddSub and DeleteSub change the
 * store first and then the matching group. A new address gets a new group, and a group is dropped
 * when its last row goes. GetNextSubSequence keeps a running counter in secure storage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using BrineRio.Models;
using BrineRio.Services;
using BrineRio.Utils;
using Microsoft.MobCAT;
using Microsoft.MobCAT.MVVM;
using Plugin.FileUploader;
using Plugin.FileUploader.Abstractions;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace BrineRio.ViewModels
{
    public class SubCollectionViewModel : BaseNavigationViewModel
    {
        private IDataStore<Sub> _dataStore = null;
        private ObservableCollection<SubViewModelGroup> subGroups;

        public ObservableCollection<SubViewModelGroup> SubViewModelGroups
        {
            get => subGroups;
            set => RaiseAndUpdate(ref subGroups, value);
        }

        /// <summary>
        /// Returns 1 on the first call, when nothing is stored yet; with "4" stored it returns 5
        /// and stores "5". A stored value that int.Parse cannot read throws FormatException.
        /// </summary>
        public async Task<int> GetNextSubSequence()
        {
            // Get the previous value from secure storage
            var currentSubSequence = await SecureStorage.GetAsync("SubSequence");

            // Parse and increment the next value
            if (currentSubSequence == null)
            {
                currentSubSequence = "0";
            }

            var nextSubSequence = int.Parse(currentSubSequence) + 1;

            // Save the next value into secure storage
            await SecureStorage.SetAsync("SubSequence", nextSubSequence.ToString());

            return nextSubSequence;
        }

        public Command LoadItemsCommand { get; set; }
        public Command CreateDeleteCommand { get; set; }

        public override async Task InitAsync()
        {
            _dataStore = ServiceContainer.Resolve<IDataStore<Sub>>();
            SubViewModelGroups = new ObservableCollection<SubViewModelGroup>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            // The load reads from the store, so the store's initialization has to finish first;
            // the store and the groups collection are set above because the load clears and fills
            // them.
            await _dataStore.Initialization;
            await ExecuteLoadItemsCommand();

            await base.InitAsync();
        }

        public SubViewModel FindSubViewModel(Sub sub)
        {
            // Looks up by formatted address, then by Id within that group; a miss at either step
            // gives null.
            var addressGroup = SubViewModelGroups.FirstOrDefault(group => group.Name.Equals(sub.Address.AddressFormatted));
            if (addressGroup == null) return null;

            return addressGroup.FirstOrDefault(svm => svm.Id.Equals(sub.Id));
        }

        public SubViewModelGroup FindSubViewModelGroup(SubViewModel svm)
        {
            return FindSubViewModelGroup(svm.Sub.Address.AddressFormatted);
        }

        public SubViewModelGroup FindSubViewModelGroup(String name)
        {
            return SubViewModelGroups.FirstOrDefault(group => group.Name.Equals(name));
        }

        public async Task<SubViewModel> AddSub(Sub sub)
        {
            await (_dataStore?.AddItemAsync(sub));
            return AddSubToViewModelGroup(sub);
        }

        // Add a submission to the SubViewModelGroup based on its address.
        public SubViewModel AddSubToViewModelGroup(Sub sub)
        {
            var subViewModel = new SubViewModel(sub);
            var svmg = FindSubViewModelGroup(subViewModel);
            if (svmg == null)
            {
                // The first Sub at an address starts a new group, so groups appear in the order
                // their first Sub was added.
                SubViewModelGroups.Add(new SubViewModelGroup(sub.Address.AddressFormatted, new ObservableCollection<SubViewModel>()
                {
                    subViewModel
                }));
            }
            else
            {
                svmg.Add(subViewModel);
            }
            return subViewModel;
        }

        public async Task DeleteSub(Sub sub)
        {
            // The store is updated even when no row is found below; a missing group or row just
            // leaves the view unchanged.
            await _dataStore.DeleteItemAsync(sub.Id);

            var svmg = FindSubViewModelGroup(sub.Address.AddressFormatted);
            if (svmg == null) return;

            var svm = svmg.FirstOrDefault(_svm => _svm.Id.Equals(sub.Id));
            if (svm == null) return;

            svmg.Remove(svm);

            // If that was the last Sub in the list, remove the list from the parent list.
            if (svmg.Count == 0)
            {
                SubViewModelGroups.Remove(svmg);
            }

        }

        private async Task ExecuteLoadItemsCommand()
        {
            // A second load while one is running is ignored rather than queued; finally clears the
            // flag so a failed load does not block the next one.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing before loading means that if loading throws, the list stays empty; the
                // exception is logged below.
                SubViewModelGroups.Clear();

                var subs = await (_dataStore?.GetItemsAsync(false));

                // Now create SubmissionViewModels from the saved stuff.
                foreach (var sub in subs)
                {
                    AddSubToViewModelGroup(sub);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
