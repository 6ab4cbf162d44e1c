using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;

namespace MELVENIX.Sesam.Core.Jnl.Uls.Directives;

#region Element Selection policy

/// <summary>
/// Utility class to parse JNL commands to extract the element sets defined by the
/// user.
/// </summary>
public class ElementSetParser
{
    /// <summary>
    ///  Evaluate an input stream of commands and yields he specific element IDs defined.
    /// </summary>
    /// <param name="jnlCommands">Commands.</param>
    /// <param name="allElementsExternal">The external model`s element IDs.</param>
    public static IEnumerable<int> GetElements(
        IEnumerable<IExecutionAction> jnlCommands,
        IEnumerable<int> allElementsExternal)
    {
        // Only Select commands contribute; every other command in the stream is skipped, so a
        // stream with no Select yields nothing.
        foreach (var command in jnlCommands)
        {
            if (command is Actions.Select select)
            {
                if (select.Directive is Elements elements)
                {
                    // Select commands whose directive is not Elements are ignored here, so they
                    // never reach the throw below.
                    if (elements.ElementsSelectionCriteria.ElementsSelection.Type == ElementsSelectionType.All)
                    {
                        // SELECT ELEMENTS ALL -> yield all externally defined element IDs
                        foreach (var elementId in allElementsExternal)
                        {
                            // One SELECT ELEMENTS ALL command yields every external ID once; two
                            // such commands yield the whole list twice, since no de-duplication is
                            // done.
                            yield return elementId;
                        }
                    }
                    else
                    {
                        // Because the method is an iterator, this exception surfaces only during
                        // enumeration, after any IDs already yielded by earlier commands.
                        throw new NotImplementedException("The element selection criteria used on JNL is not supported.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Evaluate an input stream of commands and yields the specific set of elements, based on
    /// the element sets defined in the FEM binary files.
    /// </summary>
    /// <param name="commands">Commands.</param>
    /// <param name="elementModelSets">The element sets defined in the FEM binary files.</param>
    public static IEnumerable<string> GetElementSets(
        IEnumerable<IExecutionAction> commands,
        IEnumerable<string> elementModelSets)
    {
        foreach (var command in commands)
        {
            if (command is Actions.Select select)
            {
                if (select.Directive is SetElements elements)
                {
                    // Type is read from ElementsSelection, which must be non-null for any
                    // SetElements directive in the stream.
                    if (elements.ElementsSelectionCriteria.ElementsSelection.Type == ElementsSelectionType.Set)
                    {
                        // SELECT SET-ELEMENT SET-FLAT -> return the element set SET-FLAT
                        var set = elements.ElementsSelectionCriteria.ElementsSelection as ElementSet;
                        // The cast uses "as", so a selection reporting Type Set that is not an
                        // ElementSet makes set null and fails when SetName is read.
                        yield return set.SetName;
                    }
                    else if (elements.ElementsSelectionCriteria.ElementsSelection.Type == ElementsSelectionType.All)
                    {
                        // SELECT SET-ELEMENT ALL -> yield all element sets sets as defined in the model
                        foreach (var elementSetName in elementModelSets)
                        {
                            // Set names are passed through as given by the model, in its order,
                            // and repeat if several commands select ALL.
                            yield return elementSetName;
                        }
                    }
                    else
                    {
                        // Thrown lazily while enumerating, so earlier set names have already been
                        // returned to the caller.
                        throw new NotImplementedException("The element set selection criteria used on JNL is not supported.");
                    }

                }
            }
        }
    }
}

#endregion
