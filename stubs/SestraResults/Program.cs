// Stand-in for the results file of the solver (Sestra), which is not rebuilt here: the `sestra` name of
// ../AnalysisPrograms runs `SestraResults <T file> <L file> <results file>`. As ../SestraGrpcEngine does, it
// solves nothing: it writes the model's nodes and elements and, for every load case of the load file (one
// case when there is none), an RDRESREF card and an RVNODDIS card per node, whose displacement is the one
// the load file prescribes for that node in that load case (BNDISPL), else zero.
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.IO;

var model = Cards(args[0]);
var loads = File.Exists(args[1]) ? Cards(args[1]) : new();
var nodes = Named(model, "GNODE");
var elements = Named(model, "GELMNT1");
var prescribed = Named(loads, "BNDISPL").ToDictionary(c => ((int)c[0], (int)c[3]), c => c.Skip(5).Take(6).ToArray());
var loadCases = loads.Where(c => c.Name is "BNLOAD" or "BNDISPL" or "BELOAD1" or "BEUSLO")
    .Select(c => (int)c.Data[0]).Distinct().Order().DefaultIfEmpty(1).ToList();

using (var writer = SesamDataFactory.CreateWriter(args[2]))
{
    if (nodes.Count > 0) writer.CreateTab("GNODE", [nodes.Max(n => (long)n[1])], nodes.Count);
    if (elements.Count > 0) writer.CreateTab("GELMNT1", [elements.Max(e => (long)e[1])], elements.Count);
    writer.CreateTab("RDRESREF", [loadCases.Count], loadCases.Count);
    if (nodes.Count > 0) writer.CreateTab("RVNODDIS", [loadCases.Count, nodes.Max(n => (long)n[1])], loadCases.Count * nodes.Count);
    foreach (var node in nodes) writer.Write("GNODE", [node.Length + 1, .. node]);
    foreach (var element in elements) writer.Write("GELMNT1", [element.Length + 1, .. element]);
    for (var resultCase = 1; resultCase <= loadCases.Count; resultCase++)
    {
        // IRES, IRNO, the external number (the load case), ICALTY, ICOMPL (real), NUMTYP
        writer.Write("RDRESREF", [7, resultCase, resultCase, loadCases[resultCase - 1], 1, 0, 0]);
        foreach (var node in nodes.Select(n => (int)n[1]))
        {
            var displacement = prescribed.GetValueOrDefault((loadCases[resultCase - 1], node), new double[6]);
            writer.Write("RVNODDIS", [11, resultCase, node, 0, 0, .. displacement, .. new double[6 - displacement.Length]]);
        }
    }
}

static List<(string Name, double[] Data)> Cards(string path)
{
    using var reader = new SifReader(File.OpenRead(path));
    return reader.ReadAllCards().Select(c => (c.Ident.Trim(), c.Data)).ToList();
}

static List<double[]> Named(List<(string Name, double[] Data)> cards, string name) => cards.Where(c => c.Name == name).Select(c => c.Data).ToList();
