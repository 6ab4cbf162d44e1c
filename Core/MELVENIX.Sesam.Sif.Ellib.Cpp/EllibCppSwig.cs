/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace MELVENIX.Sesam.Sif.Ellib.Cpp
{
 public class EllibCppSwig
   {
         public EllibCppSwig()
         {

         }
    }
}
