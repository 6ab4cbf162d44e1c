using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.Merger
{
  public interface IMerger
  {
    /// <summary>   
    /// Performe the merge and write to file
    /// </summary>
		int Merge();
    /// <summary>Name of merged file </summary>
    string MergedFilePathAndName { get; set; }
    /// <summary>Returns table of contents of merged file/Sesam model</summary>
		List<IDataTypeTableLookUp<int>> GetMergedTableOfContents { get; }
    /// <summary>Returns diagnostic on number of files merged.</summary>
    KeyValuePair<int, int> GetDiagnostic { get; }

    void Close();
  }
}
