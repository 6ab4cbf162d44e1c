/*
 * Root view model with a localization service, a Title that only subclasses can set, open and
 * close hooks, and localized lookups. CanClose returns true unless overridden.
 */
using System;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore;

public abstract class ViewModelBase : ObservableObject, ILocalizable
{
    private string title;

    protected ViewModelBase(ILocalizationService localizationService)
    {
        LocalizationService = localizationService;
    }

    public ILocalizationService LocalizationService { get; private set; }

    public string Title
    {
        get { return title; }
        protected set
        {
            SetValue(ref title, value, nameof(Title));
        }
    }

    public virtual string TypeName => GetType().Name;

    /// <summary>
    /// Looks up the key with the runtime type as context, e.g. vm["Save"].
    /// </summary>
    public string this[string key] => this.GetLocalizedString(GetType(), key);

    public virtual bool CanClose() => true;

    public virtual void OnOpened()
    {
    }

    public virtual void OnClosed()
    {
    }

    protected void Trace(string formatStringKey, params object[] args)
    {
        // The key names a localized format string that is filled with args, then written to the
        // console.
        var message = this.FormatLocalizedString(formatStringKey, args);
        Console.WriteLine(message);
    }
}
