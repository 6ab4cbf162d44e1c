/*
 * Six comparisons of one index with another: equality, inequality, and the four order relations.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface ICompareIndex
{
    bool Equal(ICompareIndex idx);
    bool NotEqual(ICompareIndex idx);
    bool LessThan(ICompareIndex idx);
    bool LessThanOrEqual(ICompareIndex idx);
    bool GreaterThan(ICompareIndex idx);
    bool GreaterThanOrEqual(ICompareIndex idx);
}
