/*
 * Web direction flag. Negative is 0, so it is the default value.
 */
namespace GALDALOR.Sesam.Commons.ElementModel
{
  public enum WebOrientation
  {
    Negative = 0,
    Positive = 1
  }
}
