using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using GALDALOR.Sesam.Commons.PresentationCore.Dialogs;
using GALDALOR.Sesam.Commons.ApplicationCore;
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Creates the view model through the factory, finds its view by naming convention and hosts
    /// the view in a DialogWindow.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IViewModelFactory viewModelFactory;

        public DialogService(IViewModelFactory viewModelFactory)
        {
            this.viewModelFactory = viewModelFactory;
        }

        /// <summary>
        /// Show dialog with specified view model type.
        /// </summary>
        /// <typeparam name="TViewModel">ViewModel type</typeparam>
        /// <param name="viewModelInitializer">Intializer method for view model</param>
        /// <param name="modal">Is true if modal otherwise non modal, default true</param>
        /// <returns>Returns initialized view model created.</returns>
        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Dialog will be closed by user.")]
        public TViewModel ShowDialog<TViewModel>(Action<TViewModel> viewModelInitializer = null, bool modal = true) where TViewModel : DialogViewModel
        {
            (IDialogWindow dialogWindow, TViewModel viewModel) = this.CreateDialogWindow<TViewModel>();
            if (viewModel == null)
            {
                return default(TViewModel);
            }

            // The initializer runs after the window and DataContext are set up but before the
            // window is shown.
            if (viewModelInitializer != null)
            {
                viewModelInitializer(viewModel);
            }

            // A modal call returns once the user closes the dialog, so the returned view model
            // holds the final state. A non-modal call returns while the dialog is still open.
            if (modal)
            {
                dialogWindow.ShowDialog();
            }
            else
            {
                dialogWindow.Show();
            }

            return viewModel;
        }

        private (IDialogWindow dialogWindow, TViewModel viewModel) CreateDialogWindow<TViewModel>() where TViewModel : DialogViewModel
        {
            TViewModel viewModel = this.viewModelFactory.CreateViewModel<TViewModel>();
            object view = this.CreateViewInternal(viewModel);

            DialogWindow dialogWindow = new DialogWindow 
                                        {
                                            DataContext = viewModel
                                        };
            dialogWindow.ConfigureContent(view);

            var mainWindow = Application.Current?.MainWindow;
            // The main window becomes the owner when there is one and it is not this dialog, which
            // keeps the dialog in front of it.
            if (mainWindow != null && mainWindow != dialogWindow)
            {
                dialogWindow.Owner = System.Windows.Application.Current.MainWindow;
            }

            if (viewModel != null)
            {
                // Gives the view model a reference to the window hosting it.
                viewModel.DialogWindow = dialogWindow;
            }

            return (dialogWindow, viewModel);
        }

        /// <remarks>
        /// When creating a view for a view model, view models that use the 
        /// DialogService.Show() method, are statically created by the developer 
        /// (compile-type binding) so the developer knows which view type 
        /// should be created. But if a view model creates a sub-view model 
        /// where the DialogService.Show() method is used, then there is 
        /// runtime binding between the view model type and the view type.
        /// The DialogService.Show() method will use the specified view model type
        /// and a parameterless convension. The DialogService.Show() method may
        /// be called passing a sub-view model that is not assignable to the generic
        /// parameter specified. For instance the view model type specified is 
        /// CarViewModel, but the actual view model instance that is passed to the
        /// DialogService.Show() method is ExoticCarViewModel (C# 4.0).
        /// 
        /// The view type lookup is determined by convention: The view must be defined
        /// in the same assembly as the view model and same view type name but must have
        /// the "Model" substring in the view model type name like the following 
        /// example: CompanyViewModel and CompanyView
        /// </remarks>
        /// <param name="viewModel">View model instance</param>
        /// <exception cref="DialogServiceException">Exception is thrown, if view cannot be located or created.</exception>
        private object CreateViewInternal(ViewModelBase viewModel)
        {
            // Only when the type has no assembly-qualified name is the view model itself used as
            // content.
            if (!string.IsNullOrEmpty(viewModel.GetType().AssemblyQualifiedName))
            {
                Type viewModelType = viewModel.GetType();
                // Every occurrence of "Model" is removed: CompanyViewModel gives CompanyView, but
                // ModelEditorViewModel gives EditorView.
                string viewTypeName = viewModelType.Name.Replace("Model", string.Empty);
                // Matching uses the simple name only, so the first type with that name anywhere in
                // the view model's assembly is taken, whatever its namespace.
                Type viewType = viewModelType.Assembly.GetTypes().FirstOrDefault(x => x.Name == viewTypeName);

                if (viewType == null)
                {
                    throw new DialogServiceException("Cannot locate view: " + viewTypeName);
                }

                object view;
                try
                {
                    // The view needs a public parameterless constructor. Only exceptions thrown
                    // inside that constructor are wrapped as DialogServiceException.
                    view = Activator.CreateInstance(viewType);
                    if (view is FrameworkElement frameworkElement)
                    {
                        // The view gets the view model as DataContext too, not only the hosting
                        // window.
                        frameworkElement.DataContext = viewModel;
                    }
                }
                catch (TargetInvocationException x)
                {
                    throw new DialogServiceException(string.Format("Cannot create view: {0}", viewType), x);
                }

                return view;
            }
            else
            {
                return viewModel;
            }
        }

    }
}
