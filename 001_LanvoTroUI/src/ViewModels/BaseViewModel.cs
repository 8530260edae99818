/*
 * Base view model that raises PropertyChanged for named properties and lets callers act on the
 * instance as a more specific view model type.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanvoTro.UI.ViewModels
{
    public class BaseViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void SetState<T>(Action<T> action) where T : class, IViewModel
        {
            // If this instance is not a T, the action receives null.
            action(this as T);
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Static Equals handles null, so equal values, including two nulls, return false
            // without raising the event.
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
