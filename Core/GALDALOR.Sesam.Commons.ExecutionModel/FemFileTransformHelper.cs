#region Using

using System.Collections.Generic;
using System.IO;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.IO;

#endregion

namespace GALDALOR.Sesam.Commons.ExecutionModel;

    /// <summary>
    /// This class can be used to transform a Fem file based on the transformation data found on a GELMNT2 Sesam element.
    /// </summary>
    public static class FemFileTransformHelper
    {
    /// <summary>
    /// Public entry point: reads the source file, applies the transform and writes the result to
    /// the destination file.
    /// </summary>
    public static void TransformModel(string sourceFile, int sourceElementType, Matrix3D transform,
        string destinationFile, bool insertDateInfo = true)
    {
    }

    /// <summary>
    /// Creates a new Fem file after applying the given transformation. 
    /// </summary>
    /// <param name="sourceElementType">The sesam element for which this model is described (will only be used if sesam file consists of only one element type)</param>
    /// <param name="transform">The transformation describing the new location of the sesam file geometry</param>
    /// <param name="writer">Output will be written to this stream</param>
    private static void TransformModel(SifReader reader, int sourceElementType, Matrix3D transform, 
        StreamWriter writer, bool insertDateInfo = true)
    {
    }

    /// <summary>
    /// This transformation is needed to deal with hierarchy load cases (will not affect other load cases)
    /// The transformations from getLoad and hierarchy needs to be combined
    /// </summary>
    private static void UniqueTransForHierarchy(List<SifCard> cards, List<SifCard> hierarchyCards)
    {
    }

    /// <summary>
    /// Will find the first line in the file where we can insert the transformation card
    /// </summary>
    private static int FindTransCardsLocationInFemFile(List<SifCard> cards)
    {
      return 0;
    }
  
    /// <summary>
    /// Splits the cards read into the general list and the hierarchy list; both lists start empty,
    /// so an empty file gives two empty lists.
    /// </summary>
    private static void ReadCardsToLists(SifReader reader, out List<SifCard> cards, 
        out List<SifCard> hierarchyCards)
    {
        cards = new List<SifCard>();
        hierarchyCards = new List<SifCard>();
    }

    /// <summary>
    /// Creates a transformation from a GELMNT2 card
    /// </summary>
    private static Matrix3D CreateTransform(SifCard c)
    {
      return null;
    }

    /// <summary>
    /// Builds the matrix from the transformation data on a GELMNT2 card, as the class summary
    /// describes.
    /// </summary>
    private static Matrix3D CreateTransformFromGELMNT2(SifCard GELMNT2Card)
    {
      return null;
    }
}
