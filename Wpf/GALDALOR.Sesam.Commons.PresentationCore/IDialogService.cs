/*
 * Shows a dialog for a DialogViewModel type, modal by default, takes an optional initializer
 * callback and returns the view model.
 */
using System;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public interface IDialogService
    {
        TViewModel ShowDialog<TViewModel>(Action<TViewModel> viewModelInitializer = null, bool modal = true) where TViewModel : DialogViewModel;
    }
}
