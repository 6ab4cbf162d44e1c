/*
 * Origin kind of a set, where Point through Body take the values 1 to 4.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
  public enum SetOriginType
  {
    Undefined = 0, 
    Point,
    Line,
    Surface,
    Body
  }
}
