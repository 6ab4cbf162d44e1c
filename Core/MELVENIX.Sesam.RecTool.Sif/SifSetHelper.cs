using System.IO;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;

namespace MELVENIX.Sesam.RecTool.Sif;

public class SifSetHelper : IDisposable
{
    private readonly string tempFolderName;
    private ISifDataReader reader;
    public int NumberOfNodes { get; private set; }
    private Dictionary<int, IEnumerable<int>> elementNodeMap = new Dictionary<int, IEnumerable<int>>();

    public SifSetHelper(string modelFileName)
    {
        // The working folder is relative to the current directory and is removed with its contents
        // in Dispose, so the instance owns it.
        this.tempFolderName = Guid.NewGuid().ToString();
        Directory.CreateDirectory(this.tempFolderName);
        reader = SesamDataFactory.CreateReader(tempFolderName, modelFileName);
        this.reader.CreateModel();

        this.BuildElementNodeMap();

        // The record name is padded to eight characters, like the other SIF record names used
        // here.
        this.NumberOfNodes = (int)this.reader.GetCount("GNODE   ");
    }

    /// <summary>
    /// Builds a list of element numbers(internal) for the named element sets that exist into the given SIF file. When an element set name does not exist, it will not be returned into the element numbers list. Instead, the notFoundSets out parameter will contain the element set names that do not exist.
    ///</summary>
    public IEnumerable<int> GetElementNumbersInternalFromNamedElementSets(IEnumerable<string> namedElementSets, out IList<string> notFoundSets)
    {
        List<int> elementNumbers = new List<int>();
        notFoundSets = new List<string>();

        // Each ReadAll is preceded by SetFirstTimeReadAll so every query reads the records from
        // the start.
        reader.SetFirstTimeReadAll("TDSETNAM");
        var allSetNames = reader.ReadAll("TDSETNAM", int.MaxValue);

        reader.SetFirstTimeReadAll("GSETMEMB");
        var allSetMebers = this.reader.ReadAll("GSETMEMB", int.MaxValue);

        // ToDictionary throws if two set names are the same after trimming.
        var dictSetNames = allSetNames.ToDictionary(x => x.TextList[0].Trim(), x => x);


        foreach (var setName in namedElementSets)
        {
            if (dictSetNames.TryGetValue(setName.Trim(), out var setData)) // we found the set name in tdsetnam
            {
                var iset = setData.Data[1];
                foreach (var setMemb in allSetMebers)
                {
                    var gsetmemb = new Gsetmemb(setMemb.Data, true);
                    // Only members of type 2 add to the result, so sets that list other member
                    // types contribute nothing.
                    if (gsetmemb.Isref == iset && gsetmemb.Istype == 2) // it exists and it contains elements
                    {
                        elementNumbers.AddRange(gsetmemb.Irmemb);
                    }
                }
            }
            else
            {
                // The untrimmed name is reported, as the caller passed it.
                notFoundSets.Add(setName); // not found
            }

        }
        elementNumbers.Sort();
        // Sorting first and then applying Distinct keeps ascending order, e.g. 7,3,7 becomes 3,7.
        elementNumbers = elementNumbers.Distinct().ToList();
        return elementNumbers;
    }

    /// <summary>
    /// Gets the list of nodes(internal) for the given element numbers(internal)
    /// </summary>
    public IEnumerable<int> GetNodesInternalFromElementsInternal(IEnumerable<int> elementNumbers)
    {
        HashSet<int> nodes = new HashSet<int>();
        foreach (var elno in elementNumbers)
        {
            // Element numbers with no GELMNT1 record are skipped without error.
            if (this.elementNodeMap.ContainsKey(elno))
            {
                nodes.UnionWith(this.elementNodeMap[elno]);
            }
        }

        var lst = nodes.ToList();
        lst.Sort();
        return lst;
    }

    public void Dispose()
    {
        reader.Dispose();
        Directory.Delete(this.tempFolderName, true);
    }

    private void BuildElementNodeMap()
    {
        reader.SetFirstTimeReadAll("GELMNT1 ");
        foreach (var data in reader.ReadAll("GELMNT1 ", int.MaxValue))
        {
            var elementNodes = new Gelmnt1(data.Data, false);
            // Add throws if two GELMNT1 records share the same element number.
            this.elementNodeMap.Add(elementNodes.Elno, elementNodes.Nodin);
        }
    }

}
