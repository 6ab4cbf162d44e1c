using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.Quantities;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Broadcasted to all specified recipients when selection changes in the UI. Client of this message are interested in
/// this kind of message in order to know what concepts are selected. Several messages of this type will be broadcasted
/// until user finish the multiselection, mouse-up with holed ctrl-button.
/// </summary>
public class SelectionChangedMessage : IMergeable<SelectionChangedMessage>
{
    /// <summary>
    /// The items are copied to an array, so later changes to the source sequence are not seen.
    /// </summary>
    public SelectionChangedMessage(object sender, IEnumerable<SelectedItem> items)
    {
        ArgumentNullException.ThrowIfNull(sender, nameof(sender));
        ArgumentNullException.ThrowIfNull(items, nameof(items));

        Sender = sender;
        SelectedItems = items.ToArray();
    }

    /// <summary>
    /// Wraps each concept in a SelectedConcept for callers inside this assembly.
    /// </summary>
    internal SelectionChangedMessage(object sender, IEnumerable<IConcept> concepts)
    {
        ArgumentNullException.ThrowIfNull(sender, nameof(sender));
        ArgumentNullException.ThrowIfNull(concepts, nameof(concepts));

        Sender = sender;
        SelectedItems = concepts.Select(c => new SelectedConcept() { Concept = c }).ToArray();
    }

    /// <summary>
    /// The selected items
    /// </summary>
    public IEnumerable<SelectedItem> SelectedItems { get; private set; }

 
    /// <summary>
    /// Object that is broad-casting the selection
    /// </summary>
    public object Sender { get; private set; }

    /// <summary>
    /// Only SelectedConcept items count, duplicates removed.
    /// </summary>
    public IEnumerable<IConcept> GetSelectedConcepts()
    {
        return SelectedItems.GetConcepts();
    }

    /// <summary>
    /// Merging does nothing, so the message kept is unchanged.
    /// </summary>
    public void Merge(SelectionChangedMessage other)
    {
    }
}
