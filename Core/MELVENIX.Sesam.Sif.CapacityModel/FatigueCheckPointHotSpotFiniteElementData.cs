/*
 * Wraps the finite element model that a hot-spot check point needs: the element list, the same
 * elements and their types in sorted dictionaries keyed by int, node coordinates keyed by int, and
 * optionally per-element node thicknesses. Each constructor first converts its input to Gelmnt1
 * and Gcoord objects where needed. It then derives both sorted dictionaries through
 * Gelmnt1.GetSortedElementAndElementTypeList. Only the three-argument constructor supplies
 * thicknesses; reading them from an object built any other way throws.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public class FatigueCheckPointHotSpotFiniteElementData
    : IFatigueCheckPointHotSpotFiniteElementData
  {
    /// <summary>
    /// Fixed at construction; decides whether SortedListOfElementNodeThicknesses returns the
    /// dictionary or throws.
    /// </summary>
    private readonly bool _isSortedListOfElementNodeThicknessesSet;
    private readonly SortedDictionary<int, List<double>>
    _sortedListOfElementNodeThicknesses;


    public FatigueCheckPointHotSpotFiniteElementData
    (
      List<Gelmnt1>                    listOfSifGelmnt1,
      SortedDictionary<int, Gcoord>    sortedListOfSifGcoord
    )
    {
      // The caller's list is stored by reference, not copied.
      ListOfElements = listOfSifGelmnt1;
      (var sortedListOfElements, var sortedlistOfElementTypes) =
      Gelmnt1.GetSortedElementAndElementTypeList(ListOfElements);
      SortedListOfElements = sortedListOfElements;
      ListOfElementTypes = sortedlistOfElementTypes;
      SortedListOfCoordinates = sortedListOfSifGcoord;
      _isSortedListOfElementNodeThicknessesSet = false;
      _sortedListOfElementNodeThicknesses = null;
    } // FatigueCheckPointHotSpotFiniteElementData

    public FatigueCheckPointHotSpotFiniteElementData
    (
      List<ISifData>                   listOfSifGelmnt1,
      SortedDictionary<int, ISifData>  sortedListOfSifGcoord
    )
    {
      // Converts the generic SIF records to Gelmnt1 elements before sorting; the coordinates get
      // the same kind of conversion below.
      ListOfElements = Gelmnt1.ConvertListOfISifCard(listOfSifGelmnt1);
      (var sortedListOfElements, var sortedlistOfElementTypes) =
      Gelmnt1.GetSortedElementAndElementTypeList(ListOfElements);
      SortedListOfElements = sortedListOfElements;
      ListOfElementTypes = sortedlistOfElementTypes;
      SortedListOfCoordinates = Gcoord.ConvertSortedListOfISifCard(sortedListOfSifGcoord);
      _isSortedListOfElementNodeThicknessesSet = false;
      _sortedListOfElementNodeThicknesses = null;
    } // FatigueCheckPointHotSpotFiniteElementData

    public FatigueCheckPointHotSpotFiniteElementData
    (
      List<ISifData>                           listOfSifGelmnt1,
      SortedDictionary<int, ISifData>          sortedListOfSifGcoord,
      SortedDictionary<int, List<double>> sortedListOfElementNodeThicknesses
    )
    {
      ListOfElements = Gelmnt1.ConvertListOfISifCard(listOfSifGelmnt1);
      (var sortedListOfElements, var sortedlistOfElementTypes) =
      Gelmnt1.GetSortedElementAndElementTypeList(ListOfElements);
      SortedListOfElements = sortedListOfElements;
      ListOfElementTypes = sortedlistOfElementTypes;
      SortedListOfCoordinates = Gcoord.ConvertSortedListOfISifCard(sortedListOfSifGcoord);
      _isSortedListOfElementNodeThicknessesSet = true;
      // A null dictionary passed here is returned as null by the property instead of raising the
      // exception.
      _sortedListOfElementNodeThicknesses = sortedListOfElementNodeThicknesses;
    }

    public SortedDictionary<int, SesamFiniteElementType> ListOfElementTypes {get;}
    public List<Gelmnt1> ListOfElements {get;}
    public SortedDictionary<int, Gelmnt1> SortedListOfElements {get;}
    public SortedDictionary<int, Gcoord> SortedListOfCoordinates {get;}

    /// <summary>
    /// The flag is checked on each read, so an object built with a two-argument constructor fails
    /// only when thicknesses are actually requested.
    /// </summary>
    public SortedDictionary<int, List<double>>
    SortedListOfElementNodeThicknesses
    => _isSortedListOfElementNodeThicknessesSet switch
        {
          true =>
          _sortedListOfElementNodeThicknesses,
          false =>
          throw new ApplicationException
          (
            "FatigueCheckPointHotSpotFiniteElementData"
           + ".SortedListOfElementNodeThicknesses "
           + "- is not set - use the full constructor."
          )
        };
  }
}
