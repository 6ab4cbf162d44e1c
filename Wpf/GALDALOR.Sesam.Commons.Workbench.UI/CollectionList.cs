namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>A list of the objects a dialog edits together, taken from a grid's selection.</summary>
public class CollectionList<T>(IEnumerable<T> items) : List<T>(items);
