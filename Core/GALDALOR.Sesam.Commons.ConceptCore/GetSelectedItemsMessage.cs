using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Message broadcast when client wants to know the $current$ selection in the UI.
/// Client receiving this message are supposed to write/append
/// their selected item to the <see cref="SelectedItems"/> if they are selected.
/// Client broadcast this message when they have curently been selected and want to
/// ensure that the renderer is highlighting the right objects.
/// </summary>
public class GetSelectedItemsMessage
{
    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="sender"></param>
    public GetSelectedItemsMessage(object sender)
    {
        // Only the sender is required; SelectedItems starts null until a receiver fills it.
        Sender = sender ?? throw new ArgumentNullException(nameof(sender));
    }

    /// <summary>
    /// Reference any class that are interested in knowing the current selectin
    /// </summary>
    public IEnumerable<SelectedItem> SelectedItems { get; set; }

 
    /// <summary>
    /// Sender of the request
    /// </summary>
    public object Sender { get; private set; }
}
