/*
 * Counts bracket stiffeners; BracketCheck treats Zero like any unlisted value.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.BracketLocalBuckling
{ 
    public enum Stiffeners
    {
      Zero,
      One,
      Two
    }
}
