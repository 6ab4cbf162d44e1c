/*
 * Hands out the finite element reader and writer behind the reader and writer interfaces, passing
 * the arguments straight through without checking them.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public static class FiniteElementDataFactory
  {
    public static ISifDataReader CreateInputModel(string userFolder, string modelName, bool processSelectedDatatypes)
    {
      return new FiniteElementInputDataHandler(userFolder, modelName, processSelectedDatatypes);
    }

    public static ISifDataWriter CreateOutputModel(string sinName)
    {
      return new  FiniteElementOutputDataHandler(sinName);
    }
  }
}
