/*
 * Checks undo and redo of a property change and of a table clear, and that a bulk list keeps
 * reporting changes after a failed bulk add.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class UndoRedoTests
{
    [Fact]
    public void RecordedPropertyChangeIsUndoneAndRedone()
    {
        var scripting = new ScriptingService(new QuantityProvider());
        var builder = new JavaScriptBuilder();
        var undo = new UndoRedoService(new JournalService(new EventAggregator(), builder), scripting);
        var plot = new Plot(new Workspace(), "Rao") { Title = "Pitch" };
        // The title is already "Pitch"; the action records the change from "Heave" with its script
        // line, so Undo sets "Heave" and Redo sets "Pitch" again.
        undo.AddUndoRedoAction(new PropertyChangeUndoRedoAction(plot, nameof(Plot.Title), "Heave", "Pitch", "Rao.Title = \"Pitch\";", new()));

        undo.Undo();
        var afterUndo = plot.Title;
        undo.Redo();

        Assert.Equal(("Heave", "Pitch"), (afterUndo, plot.Title));
        Assert.True(undo.CanUndo());
    }

    [Fact]
    public void TableClearIsUndoneAndRedoneAndTheTableKeepsItsWidth()
    {
        // Starts with three rows, the row count the undo restores below.
        var table = new ObservableTable<double>(3, 1, null, "Values");
        table.InsertColumnAt(1);
        NotifyTableChangedEventArgs cleared = null;
        // The handler keeps the event arguments of Clear, which the undo action is built from.
        table.TableChanged += (_, e) => cleared = e;
        table.Clear();
        var scripting = new ScriptingService(new QuantityProvider());

        // Do on this action undoes the clear, bringing the three rows back, and returns the action
        // that redoes it.
        var redo = new TableChangedUndoRedoAction<double>(table, cleared, null, null, "", null).Do(scripting);
        var afterUndo = table.RowCount;
        redo.Do(scripting);
        table.AddRow();

        // After the redo clears again, AddRow gives one row of two cells, so the column inserted
        // before the clear survived it.
        Assert.Equal((3, 1, 2), (afterUndo, table.RowCount, table[0].Count));
    }

    [Fact]
    public void BulkListStillReportsSingleChangesAfterABulkAddFailed()
    {
        var workspace = new Workspace();
        var list = new BulkRelationalList<Plot>(workspace, "Plots");
        var changes = 0;
        list.CollectionChanged += (_, _) => changes++;

        Assert.Throws<InvalidCastException>(() => list.AddRange(new object[] { "Rao" }));
        list.Add(new Plot(workspace, "Rao"));

        // Exactly one notification across the failed AddRange and the Add that follows.
        Assert.Equal(1, changes);
    }
}
