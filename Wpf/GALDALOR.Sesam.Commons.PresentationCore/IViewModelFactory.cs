/*
 * Creates view models either by generic type or by runtime Type, the latter returned as object.
 */
using System;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IViewModelFactory
    {
        TViewModel CreateViewModel<TViewModel>() where TViewModel : ViewModelBase;

        object CreateViewModel(Type type);
    }
}
