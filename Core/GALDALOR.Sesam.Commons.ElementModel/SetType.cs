/*
 * Set kinds. No member is 0, so default(SetType) has no name.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
  public enum SetType
  {
    NodeSet = 1,
    ElementSet = 2
  }
}
