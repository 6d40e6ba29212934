// Stand-in for the Prism MVVM library, which is not served here: only the members that the
// program calls, handing the work on to CommunityToolkit.Mvvm.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Prism.Mvvm
{
    /// <summary>
    /// Base class of bindable view models
    /// </summary>
    public abstract class BindableBase : ObservableObject
    {
        /// <summary>
        /// The property name must be passed here, unlike Prism, where RaisePropertyChanged defaults
        /// it to the calling member's name.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);
    }
}

namespace Prism.Commands
{
    /// <summary>
    /// Command without a parameter
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly RelayCommand _command;

        public DelegateCommand(Action execute) => _command = new RelayCommand(execute);

        public DelegateCommand(Action execute, Func<bool> canExecute) => _command = new RelayCommand(execute, canExecute);

        public event EventHandler CanExecuteChanged
        {
            add => _command.CanExecuteChanged += value;
            remove => _command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _command.CanExecute(parameter);

        public void Execute(object parameter) => _command.Execute(parameter);

        public void RaiseCanExecuteChanged() => _command.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Command with a typed parameter
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly RelayCommand<T> _command;

        /// <summary>
        /// Any T is accepted here, unlike Prism, whose DelegateCommand&lt;T&gt; throws
        /// InvalidCastException when T is a value type that is not Nullable.
        /// </summary>
        public DelegateCommand(Action<T> execute) => _command = new RelayCommand<T>(execute);

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute) => _command = new RelayCommand<T>(execute, parameter => canExecute(parameter));

        public event EventHandler CanExecuteChanged
        {
            add => _command.CanExecuteChanged += value;
            remove => _command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _command.CanExecute(parameter);

        void ICommand.Execute(object parameter) => _command.Execute(parameter);

        public void Execute(T parameter) => _command.Execute(parameter);

        public void RaiseCanExecuteChanged() => _command.NotifyCanExecuteChanged();
    }
}

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
