/*
 * View models raise property changes and expose SetState, constrained to view-model class types.
 */
using System;
using System.ComponentModel;

namespace LanvoTro.UI.ViewModels
{
    public interface IViewModel : INotifyPropertyChanged
    {
        void SetState<T>(Action<T> action) where T : class, IViewModel;
    }
}
