/*
 * Creates FatigueCheckPointHotSpotFiniteElementData through its interface, with one overload per
 * constructor: typed Gelmnt1 and Gcoord input, generic SIF records, or generic records plus node
 * thicknesses. Only the last overload yields an object whose thickness property can be read
 * without an exception.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueCheckPointHotSpotFiniteElementDataFactory
  {
    public static IFatigueCheckPointHotSpotFiniteElementData Create
    (
      List<Gelmnt1> listOfSifGelmnt1,
      SortedDictionary<int, Gcoord> sortedListOfSifGcoord
    )
    {
      return new FatigueCheckPointHotSpotFiniteElementData
             (
               listOfSifGelmnt1,
               sortedListOfSifGcoord
             );
    } // Create

    public static IFatigueCheckPointHotSpotFiniteElementData Create
    (
      List<ISifData>                   listOfSifGelmnt1,
      SortedDictionary<int, ISifData>  sortedListOfSifGcoord
    )
    {
      return new FatigueCheckPointHotSpotFiniteElementData
             (
               listOfSifGelmnt1,
               sortedListOfSifGcoord
             );
    } // Create

    /// <summary>
    /// Use this overload whenever later code reads SortedListOfElementNodeThicknesses; the
    /// thickness dictionary is passed on by reference.
    /// </summary>
    public static IFatigueCheckPointHotSpotFiniteElementData Create
    (
      List<ISifData>                           listOfSifGelmnt1,
      SortedDictionary<int, ISifData>          sortedListOfSifGcoord,
      SortedDictionary<int, List<double>> sortedListOfElementNodeThicknesses
    )
    {
      return new FatigueCheckPointHotSpotFiniteElementData
             (
               listOfSifGelmnt1,
               sortedListOfSifGcoord,
               sortedListOfElementNodeThicknesses
             );
    } // Create
  }
}
