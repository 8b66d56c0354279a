// Replacement for MobCAT's commands: ICommand over a delegate.
using System;
using System.Windows.Input;

namespace Microsoft.MobCAT.MVVM
{
    public class Command : Command<object>
    {
        public Command(Action execute) : base(_ => execute())
        {
        }
    }

    public class Command<T> : ICommand
    {
        readonly Action<T> execute;

        public Command(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }
}

namespace Microsoft.MobCAT.MVVM.Abstractions
{
    public interface INavigationService
    {
    }
}
