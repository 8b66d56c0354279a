// Replacement for MobCAT's MVVM base types: property change notification and async initialisation.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Microsoft.MobCAT.MVVM
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy { get => isBusy; set => RaiseAndUpdate(ref isBusy, value); }

        protected void Raise([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void RaiseAndUpdate<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            Raise(propertyName);
        }
    }

    public class BaseNavigationViewModel : BaseViewModel
    {
        public virtual Task InitAsync() => Task.CompletedTask;
    }

    public class BaseShellViewModel : BaseNavigationViewModel
    {
    }
}
