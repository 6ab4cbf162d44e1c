using System;
using System.Collections.Generic;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore;

/// <summary>
/// This factory constructs a viewmodel by looking in the constructor for dependencies registered in the container.
/// To enable this factory to work, all the viewmodels should have a constructor where dependencies that need to be injected should be
/// arguments - i.e. they should not use the resolver service locator directly.
/// </summary>
public class ViewModelFactory : IViewModelFactory
{
    private readonly IContainerFacade containerFacade;

    public ViewModelFactory(IContainerFacade containerFacade)
    {
        this.containerFacade = containerFacade;
    }

    public TViewModel CreateViewModel<TViewModel>()
        where TViewModel : ViewModelBase
    {
        return (TViewModel)BuildInstance(typeof(TViewModel), null, null);
    }

    public object CreateViewModel(Type type)
    {
        return BuildInstance(type, null, null);
    }

    /// <summary>
    /// Uses the single public constructor. A parameter assignable from inputParameterType receives
    /// argument; every other parameter is resolved from the container. Both public overloads pass
    /// null, so everything is resolved.
    /// </summary>
    private object BuildInstance(Type viewModelType, Type inputParameterType, object argument)
    {
        // GetConstructors returns only public instance constructors. An abstract type with
        // protected constructors therefore finds none and throws.
        var viewModelConstructors = viewModelType.GetConstructors();
        if (viewModelConstructors.Length > 1)
        {
            throw new ViewModelFactoryException(string.Format("{0} should define only one constructor.", viewModelType.Name));
        }

        if (viewModelConstructors.Length == 0)
        {
            throw new ViewModelFactoryException(string.Format("{0} have to define a public constructor.", viewModelType.Name));
        }

        var constructorParameters = viewModelConstructors[0].GetParameters();
        var constructorParameterValues = new List<object>(constructorParameters.Length + 1);
        foreach (var parameterInfo in constructorParameters)
        {
            if (inputParameterType != null && parameterInfo.ParameterType.IsAssignableFrom(inputParameterType))
            {
                constructorParameterValues.Add(argument);
            }
            else
            {
                // Throws InvalidCastException if the container facade is not an IResolverContext.
                // Unresolvable types receive whatever TryResolve returns.
                constructorParameterValues.Add(((IResolverContext)containerFacade).TryResolve(parameterInfo.ParameterType));
            }
        }

        // An exception thrown inside the view model's constructor arrives wrapped in a
        // TargetInvocationException.
        return Activator.CreateInstance(viewModelType, constructorParameterValues.ToArray());
    }
}

public class ViewModelFactoryException : Exception
{
    public ViewModelFactoryException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
