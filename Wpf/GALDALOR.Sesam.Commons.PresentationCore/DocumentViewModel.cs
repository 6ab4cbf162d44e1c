/*
 * Base for document panes that show one concept. The constructor subscribes to workspace and
 * deletion messages and keeps the tokens. The pane closes itself through the view manager when the
 * workspace closes or when the deleted concept's descendants include the shown one; closing also
 * unsubscribes. While a concept is set, its PropertyChanged event keeps Title in step with the
 * concept's Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.PresentationCore;

public abstract class DocumentViewModel : ContentViewModel, IDocumentViewModel
{
    protected readonly IViewManager ViewManager;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Filled by Subscribe and read by Unsubscribe to detach each handler.
    /// </summary>
    private readonly IList<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();
    private IConcept concept;

    protected DocumentViewModel(ILocalizationService localizationService, IViewManager viewManager, IEventAggregator eventAggregator)
        : base(localizationService)
    {
        ViewManager = viewManager;
        this.eventAggregator = eventAggregator;
        // Subscribed before any derived constructor runs; HandleWorkspaceChanged is virtual, so an
        // override receives the messages.
        Subscribe<WorkspaceChangedMessage>(HandleWorkspaceChanged);
        Subscribe<ConceptDeletedMessage>(HandleConceptDeleted);
    }

    public ICommand CloseCommand { get; set; }

    public IConcept Concept
    {
        get
        {
            return concept;
        }

        set
        {
            // Captured before SetValue overwrites the field, so the old concept can be unhooked.
            IConcept oldValue = concept;
            // OnConceptChanged runs only when SetValue returns true; the code treats true as a new
            // value being stored.
            if (SetValue(ref concept, value, nameof(Concept)))
            {
                OnConceptChanged(oldValue, value);
            }
        }
    }

    public override bool CanClose()
    {
        return true;
    }

    protected void Subscribe<TMessage>(Action<TMessage> actionToPerform)
    {
        // With no aggregator, subscribing silently does nothing.
        if (eventAggregator == null)
        {
            return;
        }

        subscriptionTokens.Add(eventAggregator.Subscribe(actionToPerform));
    }

    protected void Publish<TMessage>(TMessage message) where TMessage : class
    {
        eventAggregator?.Publish(message);
    }

    protected void Unsubscribe()
    {
        if (eventAggregator == null)
        {
            return;
        }

        subscriptionTokens.ForEach(x => eventAggregator.Unsubscribe(x));
    }

    protected void Close()
    {
        // The view manager is asked to close this pane first, then the message handlers are
        // detached.
        ViewManager.CloseDocument(this);
        Unsubscribe();
    }

    protected virtual void ConceptPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        // Compares against the member name taken from the expression, i.e. "Name", so other
        // property changes are ignored.
        if (ExpressionUtilities.Equals<IConcept, string>(propertyChangedEventArgs.PropertyName, x => x.Name))
        {
            Title = concept.Name;
        }
    }

    protected void HandleConceptDeleted(ConceptDeletedMessage message)
    {
        // Throws InvalidCastException if the deleted concept does not implement IRelationalObject.
        var concepts = ((IRelationalObject)message.Concept).GetDescendants(true);
        // Matches by reference only; an equal but separate instance does not close the pane.
        var found = concepts.Any(c => ReferenceEquals(c, Concept));

        if (found)
        {
            Close();
        }
    }

    protected virtual void HandleWorkspaceChanged(WorkspaceChangedMessage message)
    {
        // Other workspace actions leave the pane open.
        if (message.Action == WorkspaceChangeAction.Closed)
        {
            Close();
        }
    }

    protected virtual void OnConceptChanged(IConcept oldValue, IConcept newValue)
    {
        // Moves the handler from the old concept to the new one; null or non-notifying values are
        // skipped, so only the current concept updates Title.
        if (oldValue is INotifyPropertyChanged oldInpc)
        {
            oldInpc.PropertyChanged -= ConceptPropertyChanged;
        }

        if (newValue is INotifyPropertyChanged inpc)
        {
            inpc.PropertyChanged += ConceptPropertyChanged;
        }
    }
}
