/*
 * Observable collection tagged with a Key and filled once at construction; items go straight into
 * Items, so no per-item change events fire.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrineRio.ViewModels
{
    public class GroupViewModel<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }

        public GroupViewModel(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
