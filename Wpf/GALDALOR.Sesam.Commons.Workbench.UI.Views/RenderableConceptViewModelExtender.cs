/*
 * Presents one concept's visibility as a three-state bool for a browser item, reading and writing
 * it through the browser's ViewSetting. The getter maps ViewSetting's visible and half-visible
 * answers to true, null or false. The setter maps the value to a Visibility and applies it. One
 * event-aggregator subscription re-raises IsVisible when the concept's visibility changes, and the
 * other applies an incoming visibility to ViewSetting. Cleanup unsubscribes both.
 */
using System.Reflection;

using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

using OBBEBEX.Sigma.ConceptCore.ViewSettings;
using OBBEBEX.Sigma.ConceptCore.ViewSettings.Messages;

using ConceptVisibilityChangedMessage = GALDALOR.Sesam.Commons.ConceptCore.ConceptVisibilityChangedMessage;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

/// <summary>
/// ViewModel for renderable concept visibility extender
/// </summary>
public class RenderableConceptViewModelExtender : ConceptViewModelExtender
{
    private readonly IEventAggregator _eventAggregator;

    /// <summary>
    /// Tokens from the two constructor subscriptions; Cleanup hands each back to the aggregator.
    /// </summary>
    private readonly List<SubscriptionToken> _subscriptionTokens;
    
    private enum LocalizationKeys
    {
        VisibilityDisabledToolTip
    }

    public RenderableConceptViewModelExtender(ConceptViewModel owner,
                                              ILocalizationService localizationService,
                                              IEventAggregator eventAggregator)
        : base(owner, localizationService)
    {
        _eventAggregator = eventAggregator;

        _subscriptionTokens =
        [
            _eventAggregator.Subscribe<ConceptVisibilityChangedMessage>(HandleConceptVisibilityChanged),
            _eventAggregator.Subscribe<OBBEBEX.Sigma.ConceptCore.ViewSettings.Messages.ConceptVisibilityMessage>(HandleConceptVisibility)
        ];
    }

    public override bool? IsVisible
    {
        get
        {
            // Without a ViewSetting from the browser, the concept reports false rather than null.
            if (ViewSettings is null)
                return false;

            // Composite concepts that are also IRenderable take the composite path; every other
            // concept, including non-renderable composites, takes the standard path.
            if (Concept is CompositeConcept compositeConcept && compositeConcept is IRenderable)
                return DetermineCompositeConceptVisibility();

            return DetermineStandardConceptVisibility();
        }

        // Setting null or false maps to Hidden (the built visibility has no separate user-hidden state).
        set
        {
            // Both null and false become Hidden, so the indeterminate state is never written back
            // to ViewSetting.
            Visibility visibilityEnumValue = ConvertToVisibilityEnum(value);

            // Skip auto-show when manually hiding a folder conceptviewmodels because vessel parts manual hide is ignored when auto-show is in use
            if (visibilityEnumValue == Visibility.Hidden &&
                Concept is CompositeConcept { Children.Count: 0 })
            {
                visibilityEnumValue = Visibility.Hidden;
            }

            ApplyVisibilityChange(visibilityEnumValue);
            // Raised after applying so bindings re-read the getter, which may not echo the set
            // value; for example it gives null after setting true if ViewSetting also reports the
            // concept as half visible.
            RaisePropertyChanged(nameof(IsVisible));
        }
    }

    /// <summary>
    /// Reads ThreeStateVisibilityAttribute from the concept's runtime type; a missing attribute
    /// gives false.
    /// </summary>
    public bool HasThreeStateVisibilitySupport =>
        Concept.GetType().GetCustomAttribute<ThreeStateVisibilityAttribute>() is { ThreeStateVisibility: true };

    public override bool IsVisibilityEnabled => ViewSettings is not null;

    public override bool IsVisibilityStatusVisible => ShowVisibilityStatus;

    public bool ShowVisibilityStatus => ViewSettings is not null;

    public string VisibilityDisabledToolTip
    {
        get
        {
            // Returns null when there is no ViewSetting, and otherwise the text localized for the
            // enum key.
            return ViewSettings is null ? null : this.GetLocalizedString(LocalizationKeys.VisibilityDisabledToolTip);
        }
    }

    /// <summary>
    /// Read on every access from the owner's browser, so all members follow whatever ViewSetting
    /// the browser currently holds.
    /// </summary>
    public ViewSetting ViewSettings => Owner.BrowserViewModel.ViewSettings;

    public override void HandleActiveConceptChanged()
    {
        // Re-raises every property that depends on ViewSettings so bindings re-read them for the
        // new active concept.
        RaisePropertyChanged(nameof(IsVisible));
        RaisePropertyChanged(nameof(IsVisibilityEnabled));
        RaisePropertyChanged(nameof(ShowVisibilityStatus));
        RaisePropertyChanged(nameof(VisibilityDisabledToolTip));
    }

    public override void Cleanup()
    {
        base.Cleanup();
        
        foreach (SubscriptionToken token in _subscriptionTokens)
        {
            _eventAggregator.Unsubscribe(token);
        }
    }

    /// <summary>
    /// Example: null and false give Hidden and true gives Visible.
    /// </summary>
    private static Visibility ConvertToVisibilityEnum(bool? value)
    {
        if (!value.HasValue)
            return Visibility.Hidden;

        if (value.Value is false)
            return Visibility.Hidden;

        return Visibility.Visible;
    }

    private bool? DetermineCompositeConceptVisibility()
    {
        // Truth table: visible and half visible gives null, visible alone gives true, half visible
        // alone gives null, and neither gives false.
        bool isVisible = ViewSettings.IsConceptVisible(Concept);
        bool isHalfVisible = ViewSettings.IsConceptHalfVisible(Concept);

        if (isHalfVisible && isVisible)
            return null;

        if (isVisible)
            return true;

        return isHalfVisible ? null : false;
    }

    private bool? DetermineStandardConceptVisibility()
    {
        // Gives the same mapping as the composite path: half visible takes precedence over visible
        // and yields null.
        if (ViewSettings.IsConceptVisible(Concept))
        {
            if (ViewSettings.IsConceptHalfVisible(Concept))
                return null;

            return true;
        }

        return ViewSettings.IsConceptHalfVisible(Concept) ? null : false;
    }

    private void ApplyVisibilityChange(Visibility visibility)
    {
        // The null-conditional calls skip the change silently when the browser has no ViewSetting.
        ViewSettings?.ExecuteWithUndoRedoSuspend(() =>
            {
                ViewSettings?.SetVisibility(Concept, visibility);
            }
        );
    }

    private void HandleConceptVisibility(ConceptVisibilityMessage message)
    {
        // Messages for other concepts are ignored; a matching one is applied straight to
        // ViewSetting, without the ExecuteWithUndoRedoSuspend wrapper that the setter uses.
        if (message.Concept == Concept)
        {
            ViewSettings?.SetVisibility(Concept, message.Visibility);
        }
    }

    private void HandleConceptVisibilityChanged(ConceptVisibilityChangedMessage message)
    {
       // Only notifies bindings; the getter recomputes the value from ViewSetting.
       if (message.Concept == Concept)
            RaisePropertyChanged(nameof(IsVisible));
    }
}
