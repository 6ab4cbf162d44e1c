/*
 * Checks that a workspace written to XML by ConceptSerializationService reads back with its
 * concept, values and parent link, and that JsonSerializer reads back the project's types and
 * collections named in the JSON while refusing another type named there.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

[Collection("UnitProvider.Default")]
public class WorkspaceSerializationTests
{
    [Fact]
    public void SavedWorkspaceReadsBackWithItsConceptsAndValues()
    {
        var serialization = new ConceptSerializationService(new JsonSerializer(), new ObjectFactory());
        // Registers the concept types found in Workspace's assembly before either call below.
        serialization.RegisterConceptTypes(typeof(Workspace).Assembly);
        var workspace = new Workspace();
        var plot = new Plot(workspace, "Rao") { Title = "Heave", XAxisTitle = "Period" };
        var file = new MemoryStream();

        serialization.Serialize(workspace, file, SerializationFormat.XML);
        var reopened = (Workspace)serialization.Deserialize(new MemoryStream(file.ToArray()), SerializationFormat.XML);

        var reopenedPlot = Assert.IsType<Plot>(Assert.Single(reopened.Children));
        Assert.Equal(("Rao", "Heave", "Period"), (reopenedPlot.Name, reopenedPlot.Title, reopenedPlot.XAxisTitle));
        // The parent link is rebuilt too: the plot points to the reopened workspace, not only sits
        // among its children.
        Assert.Same(reopened, reopenedPlot.GetParent());
    }

    [Fact]
    public void JsonReadsBackTheProjectsTypesAndCollectionsButNoOtherTypeNamedInIt()
    {
        var json = new JsonSerializer();
        var saved = json.SerializeToString(new List<object> { new Dependencies(), new List<double> { 1.5 } });
        var foreign = json.SerializeToString(new List<object> { new System.Text.StringBuilder("Rao") });

        var read = json.DeserializeFromString<List<object>>(saved);

        // Read into a List<object>, the item still comes back as Dependencies, so the JSON carries
        // its type name.
        Assert.IsType<Dependencies>(read[0]);
        Assert.Equal([1.5], Assert.IsType<List<double>>(read[1]));
        // A StringBuilder is neither a project type nor a collection, so reading it throws.
        Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => json.DeserializeFromString<List<object>>(foreign));
    }
}
