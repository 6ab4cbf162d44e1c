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
        undo.AddUndoRedoAction(new PropertyChangeUndoRedoAction(plot, nameof(Plot.Title), "Heave", "Pitch", "Rao.Title = \"Pitch\";", new()));

        undo.Undo();
        var afterUndo = plot.Title;
        undo.Redo();

        Assert.Equal(("Heave", "Pitch"), (afterUndo, plot.Title));
        Assert.True(undo.CanUndo());
    }
}
