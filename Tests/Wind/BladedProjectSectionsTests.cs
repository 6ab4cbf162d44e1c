/*
 * Builds a three-node pipe tower as a FEM text file, loads it into a super element, and runs eight
 * section workers on it at once, each handing its lines through a completion event into a shared
 * dictionary keyed by section name. Four sections are checked directly as lines. The geometry
 * sections are then written into a project file under their keywords and read back by keyword and
 * tuple width, so the check covers both the workers' formatting and the reader's parsing.
 */
using GALDALOR.Sesam.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO.NET;
using MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;
using OBBEBEX.Belvara.ValviVex.BladedProjectFile;
using Xunit;
using static Tests.SifText;

namespace Tests.Wind;

/// <summary>
/// 005: the structural sections of a simulation project file, collected side by side by the section workers from a
/// super element loaded from its FEM file, written out and read back by 090's project-file reader.
/// </summary>
public class BladedProjectSectionsTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own fresh temporary folder, and Dispose deletes it recursively
    /// along with everything written into it.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("bladedproject").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public async Task PipeTowerOnAFixedAndASprungNodeGivesItsProjectSections()
    {
        // Nodes 1-2-3 up the Z axis: two pipe beams (outer 5, inner 4.9), local Z along X; node 1 fixed, node 2
        // on a ground spring, a point mass at node 3.
        var fem = Path.Combine(folder, "towerT1.FEM");
        // The FEM input is built card by card with the Card helper; the TDMATER card is followed
        // by a raw line holding the material name, which is where the 'Steel' in the NOMATS line
        // comes from.
        File.WriteAllText(fem, Card("IDENT", 1, 1, 3) +
            Card("GNODE", 1, 1, 6, 123456) + Card("GNODE", 2, 2, 6, 123456) + Card("GNODE", 3, 3, 6, 123456) +
            Card("GCOORD", 1, 0, 0, 0) + Card("GCOORD", 2, 0, 0, 10) + Card("GCOORD", 3, 0, 0, 20) +
            Card("GELMNT1", 1, 1, 15, 0, 1, 2) + Card("GELMNT1", 2, 2, 15, 0, 2, 3) + Card("GELMNT1", 3, 3, 18, 0, 2) +
            Card("GELREF1", 1, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 1) + Card("GELREF1", 2, 1, 0, 0, 0, 0, 0, 0, 1, 0, 0, 1) +
            Card("GPIPE", 1, 4.9, 5, 0.05, 1, 1, 16, 2) + Card("GUNIVEC", 1, 1, 0, 0) +
            Card("MISOSEL", 1, 2.1e11, 0.3, 7850, 0, 0, 0, 3.55e8) + Card("TDMATER", 4, 1, 105, 0) + "        Steel\n" +
            Card("BNBCD", 1, 6, 1, 1, 1, 1, 1, 1) + Card("BNBCD", 2, 6, 0, 0, 0, 0, 0, 0) +
            Card("BNMASS", 3, 6, 900, 900, 1200, 0, 0, 0));
        var superElement = SuperElementModel.Load(new SuperElementProvider(fem)).TopLevelSuperElement;

        // Handlers may fire from workers running concurrently, so results go into a concurrent
        // dictionary; each handler is attached before its worker starts so that no lines are
        // missed.
        var sections = new System.Collections.Concurrent.ConcurrentDictionary<string, List<string>>();
        var tdiam = new GetTDIAM(superElement);
        tdiam.NotifyCompleteEvent += l => sections["TDIAM"] = l;
        var wallthick = new GetWALLTHICK(superElement);
        wallthick.NotifyCompleteEvent += l => sections["WALLTHICK"] = l;
        var tzornt = new GetTZORNT(superElement);
        tzornt.NotifyCompleteEvent += l => sections["TZORNT"] = l;
        var tclocal = new GetTCLOCAL(superElement);
        tclocal.NotifyCompleteEvent += l => sections["TCLOCAL"] = l;
        var nomats = new GetNOMATS(superElement);
        nomats.NotifyCompleteEvent += l => sections["NOMATS"] = l;
        var springs = new GetSPRINGS(superElement);
        springs.NotifyCompleteEvent += l => sections["SPRINGS"] = l;
        var mtpm = new GetMTPM(superElement);
        mtpm.NotifyCompleteEvent += l => sections["MTPM"] = l;
        var stpm = new GetSTPM(superElement);
        stpm.NotifyCompleteEvent += l => sections["STPM"] = l;
        // The dictionary is read only after every started task has finished.
        await Task.WhenAll(tdiam.Start(), wallthick.Start(), tzornt.Start(), tclocal.Start(), nomats.Start(), springs.Start(), mtpm.Start(), stpm.Start());

        // The last NOMATS field follows from E and Poisson's ratio in MISOSEL: 2.1e11 / (2 × (1 +
        // 0.3)) ≈ 8.07692e10, the shear modulus, after the density 7850 and E itself.
        Assert.Equal(["'Steel'\t7.85000E+03\t2.10000E+11\t8.07692E+10"], sections["NOMATS"]);
        Assert.Equal(["0", "2"], sections["SPRINGS"]);
        Assert.Equal(["1000"], sections["MTPM"]);
        Assert.Equal(["3"], sections["STPM"]);

        var projectFile = Path.Combine(folder, "tower.$PJ");
        // Each section goes out with its keyword in front of its first line and its remaining
        // lines after it, the layout the reader finds by keyword.
        Writer.ToFile(projectFile, ["TDIAM " + sections["TDIAM"][0], .. sections["TDIAM"].Skip(1),
            "WALLTHICK " + sections["WALLTHICK"][0], .. sections["WALLTHICK"].Skip(1),
            "TZORNT " + sections["TZORNT"][0], .. sections["TZORNT"].Skip(1),
            "TCLOCAL " + sections["TCLOCAL"][0], .. sections["TCLOCAL"].Skip(1)]);
        // Both beams have outer diameter 5 at each end; the wall thickness is (5 − 4.9) / 2 =
        // 0.05, compared to ten decimals.
        Assert.Equal([[5, 5], [5, 5]], ReadInputFile.GetListOfDoubleTuples(projectFile, "TDIAM", 2));
        Assert.Equal(0.05, ReadInputFile.GetListOfDoubleTuples(projectFile, "WALLTHICK", 2)![1][1], 10);
        // The orientation rows repeat the GUNIVEC vector (1, 0, 0), and the third coordinate row
        // is node 3 at Z = 20.
        Assert.Equal([[1, 0, 0], [1, 0, 0]], ReadInputFile.GetListOfDoubleTuples(projectFile, "TZORNT", 3));
        Assert.Equal([0, 0, 20], ReadInputFile.GetListOfDoubleTuples(projectFile, "TCLOCAL", 3)![2]);
    }
}
