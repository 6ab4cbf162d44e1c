/*
 * Wraps the lines of one concept block and reads the concept's name and type from its first line,
 * which must be a constructor assignment. Blocks that start with an elevation array definition are
 * first collapsed into that single constructor line.
 */
namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class ConceptBlock
{
    public ConceptBlock(List<string> blockLines)
    {
        if (blockLines == null || blockLines.Count == 0)
        {
            throw new ArgumentException("There are no blockLines in the concept block.");
        }
        
        // Update variables to values defined in the model
        if (blockLines[0].Contains("_elevations = Array("))
        {
            BlockLines = [];
            
            var varValues = new Dictionary<string, string>();

            // Each line but the last is read as "name = value;" and needs an "=", or indexing
            // parts[1] throws. For example, "e_elevations = Array(1, 2);" followed by "B =
            // Beam(e_elevations);" leaves the single line "B = Beam(Array(1, 2));". A repeated
            // name makes Add throw.
            for (var i = 0; i < blockLines.Count - 1; i++)
            {
                var parts = blockLines[i].Replace(";", string.Empty).Split(["="], StringSplitOptions.RemoveEmptyEntries);
                varValues.Add(parts[0].Trim(), parts[1].Trim());
            }
            
            var last = blockLines[^1];
            foreach (var pair in varValues)
            {
                last = last.Replace(pair.Key, pair.Value);
            }

            BlockLines.Add(last);
        }
        else
        {
            BlockLines = blockLines;
        }

        var constructor = new Constructor(BlockLines[0]);

        if (constructor.IsValid)
        {
            ConceptType = constructor.ConceptType;
            ConceptName = constructor.ConceptName;
        }
        else
        {
            throw new InvalidOperationException("The concept constructor line is invalid.");
        }
    }
    
    public List<string> BlockLines { get; set; }
    public string ConceptName { get; set; }
    public string ConceptType { get; set; }

    public static readonly string Separator = "// ***********************************************************";
}
