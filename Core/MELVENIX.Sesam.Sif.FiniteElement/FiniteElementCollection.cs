// MELVENIX.Sesam.Sif.FiniteElement.FiniteElementCollection.


using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Sif.FiniteElement;


/// <summary>
/// Implementation type FiniteElementCollection.
/// FiniteElementCollection implements an iterator for a collection of finite elements.
/// </summary>
public class FiniteElementCollection : FiniteElementRangeIterator, IFiniteElementCollection
{
   /// <summary>
   /// The count is passed straight to the range iterator base and bounds the iteration.
   /// </summary>
   public FiniteElementCollection( long count)
      : base( count)
   {
   }
}
