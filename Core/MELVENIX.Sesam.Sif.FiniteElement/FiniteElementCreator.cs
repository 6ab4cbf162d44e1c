// FiniteElementCreator.cs
//
// Class for creation of finite elements from SIF datastructure into the application
// SesamCoreElement.
//


using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;


/// <summary>
/// Static helpers that read one element's records from a SIF data reader, build an IFiniteElement,
/// and turn it into a Sesam core element, optionally paired with a material or wrapped in a stress
/// computer. The records are read in this order: GELMNT1, GELREF1, nodes, material, sections,
/// orientations and eccentricities. The three element-building overloads repeat the same node loop,
/// so a change to how nodes or thicknesses are gathered must be made in each of them.
/// </summary>
public static class FiniteElementCreator
{
   /// <summary>
   /// Create Sesam core finite element from a Sesama IFiniteElement.
   /// </summary>
   public static ISesamCoreElement GetSesamCoreElement( IFiniteElement finiteElement, IFiniteElementBeamProperties finiteElementBeamProperties)
   {
      // A thickness is added only for nodes with HasThickness, so the thickness list can be
      // shorter than the node list. When only some nodes carry a thickness, its positions do not
      // line up with node positions.
      List<Point> nodes = new List<Point>();
      List<double> thicknesses = new List<double>();
      
      foreach (IFiniteElementNode node in finiteElement.Nodes)
      {
         nodes.Add(new Point(node.Coordinates.NodeNumber, node.Coordinates.X, node.Coordinates.Y, node.Coordinates.Z));
         if (node.HasThickness) 
         {
            thicknesses.Add(node.Thickness.Thickness);
         }
      }

      // The concrete core element is chosen by the element's SesamFiniteElementType and is created
      // in SesamCoreContext.LocalCore. The beam properties are used exactly as the caller passed
      // them.
      return SesamCoreElementFactory.CreateSpecific(finiteElement.ElementDataDefinition.SesamFiniteElementType,
         nodes, thicknesses, finiteElementBeamProperties, SesamCoreContext.LocalCore);
   }

   /// <summary>
   /// Create Sesam core finite element directely using a SifDataReader.
   /// </summary>
   public static ISesamCoreElement GetSesamCoreElement( int elementNumber, ISifDataReader sifDataReader, double delta)
   {
      // Throws ApplicationException unless exactly one GELMNT1 and exactly one GELREF1 record
      // exist for elementNumber.
      IFiniteElement finiteElement = GetFiniteElement( elementNumber, sifDataReader);
      List<Point> nodes = new List<Point>();
      List<double> thicknesses = new List<double>();

      foreach (IFiniteElementNode node in finiteElement.Nodes)
      {
         nodes.Add(new Point(node.Coordinates.NodeNumber, node.Coordinates.X, node.Coordinates.Y, node.Coordinates.Z));
         if (node.HasThickness) 
         {
            thicknesses.Add(node.Thickness.Thickness);
         }
      }
      // Unlike the first overload, the beam properties here are built from the element's own
      // section, orientation and eccentricity data, with delta passed through.
      IFiniteElementBeamProperties finiteElementBeamProperties = FiniteElementBeamPropertiesFactory.Create( finiteElement, delta);

      return SesamCoreElementFactory.CreateSpecific(finiteElement.ElementDataDefinition.SesamFiniteElementType,
         nodes, thicknesses, finiteElementBeamProperties, SesamCoreContext.LocalCore);
   }


   /// <summary>
   /// Create Sesam core finite element and material directely using a SifDataReader.
   /// </summary>
   public static (ISesamCoreElement element, ISesamCoreMaterial material) GetSesamCoreElementAndMaterial( int elementNumber, ISifDataReader sifDataReader, double delta)
   {
      IFiniteElement finiteElement = GetFiniteElement( elementNumber, sifDataReader);
      List<Point> nodes = new List<Point>();
      List<double> thicknesses = new List<double>();

      foreach (IFiniteElementNode node in finiteElement.Nodes)
      {
         nodes.Add(new Point(node.Coordinates.NodeNumber, node.Coordinates.X, node.Coordinates.Y, node.Coordinates.Z));
         if (node.HasThickness) 
         {
            thicknesses.Add(node.Thickness.Thickness);
         }
      }
      IFiniteElementBeamProperties finiteElementBeamProperties = FiniteElementBeamPropertiesFactory.Create( finiteElement, delta);

      ISesamCoreElement element = SesamCoreElementFactory.CreateSpecific(finiteElement.ElementDataDefinition.SesamFiniteElementType,
         nodes, thicknesses, finiteElementBeamProperties, SesamCoreContext.LocalCore);

      // First() throws InvalidOperationException when the material list is empty. That happens
      // when the GELREF1 material number is zero or negative, or when neither a MISOSEL nor a
      // MORSMEL record exists for it. GetFiniteElementMaterial adds at most one material.
      return (element, finiteElement.Material.First());
   }


   /// <summary>
   /// Create a stress computer for a finite element directely using a SifDataReader.
   /// </summary>
   public static ISesamCoreElementStressComputer GetStressComputer( int elementNumber, ISifDataReader sifDataReader, double delta)
   {
      var (element, material) = GetSesamCoreElementAndMaterial( elementNumber, sifDataReader, delta);
      // The element number is set after creation because the core element factory is not given it.
      element.ElementNumber = elementNumber;
      return SesamCoreElementStressComputerFactory.Create( element, material);
   }


   /// <summary>
   /// Create stress computers for all finite elements directely using a SifDataReader.
   /// </summary>
   public static SortedDictionary<int, ISesamCoreElementStressComputer> GetStressComputers( ISifDataReader sifDataReader, double delta)
   {
      SortedDictionary<int, ISesamCoreElementStressComputer> stressComputers = 
         new SortedDictionary<int, ISesamCoreElementStressComputer>();
      // Element numbers are taken as 1 through the GELMNT1 record count; for a count of 3,
      // elements 1, 2 and 3 are read. If any number in that range has no record, GetFiniteElement
      // throws, and no dictionary is returned.
      long count = sifDataReader.GetCount( "GELMNT1 ");

      for ( int elno = 1; elno <= count; elno++)
      {
         var (element, material) = GetSesamCoreElementAndMaterial(elno, sifDataReader, delta);
         element.ElementNumber = elno;
         ISesamCoreElementStressComputer stressComputer = SesamCoreElementStressComputerFactory.Create(element, material);
         // Each elno is used once, so Add never meets a duplicate key.
         stressComputers.Add(elno, stressComputer);
      } // for

      return stressComputers;
   }


   /// <summary>
   /// Create SesamFiniteElement element structure from a SIF data reader and a given element number.
   /// If the given elementNumber do not exist in the SIF data, this method will throw
   /// an exception.
   /// </summary>
   public static IFiniteElement GetFiniteElement( int elementNumber, ISifDataReader sifDataReader)
   {
      // The lookup key has the element number first and -1 in the other positions. The helpers
      // below overwrite id[0] with material, geometry, transformation or eccentricity numbers
      // before each read. After GetFiniteElementMaterial runs, id no longer holds the element
      // number.
      long[] id = [elementNumber, -1, -1];
      List<ISifData> gelmnt1Data = sifDataReader.ReadData( "GELMNT1 ", id);
      List<ISifData> gelref1Data = sifDataReader.ReadData( "GELREF1 ", id);

      // Zero or duplicate records of either kind skip this block and reach the exception at the
      // end.
      if ((gelmnt1Data.Count == 1) && (gelref1Data.Count == 1))
      {
         IElementDataDefinition elementDataDefinition = ElementDataDefinitionFactory.Create(gelmnt1Data[0].Data);
         IReferenceToElementData referenceToElementData = ReferenceToElementDataFactory.Create(elementDataDefinition!.ElementType, elementDataDefinition.NumberOfNodes, gelref1Data[0].Data);

         // create nodal list
         List<IFiniteElementNode> finite_element_nodes = GetFiniteElementNodes( elementDataDefinition, referenceToElementData, sifDataReader);

         // create material list
         List<ISesamCoreMaterial> material_list = GetFiniteElementMaterial( id, elementDataDefinition, referenceToElementData, sifDataReader);

         // create section list
         List<INodalSection> section_list = new List<INodalSection>();
         List<INodalBeamOrientation> orientation_list = new List<INodalBeamOrientation>();
         // Sections and orientations are read only for 1D elements, and trusses skip orientations.
         // For trusses and all non-1D elements the orientation list stays empty, and for non-1D
         // elements the section list does too.
         if (Gelmnt1.Is1DElement(elementDataDefinition.SesamFiniteElementType))
         {
            GetFiniteElementSection( id, section_list, referenceToElementData, sifDataReader);
            if (elementDataDefinition.SesamFiniteElementType != SesamFiniteElementType.Truss)
            {
               GetFiniteElementOrientation( id, orientation_list, referenceToElementData, sifDataReader);
            }
         } // if

         // create eccentricity list
         List<INodalEccentricities> eccentricity_list = new List<INodalEccentricities>();
         // Eccentricities are read for every element type, not only for 1D elements.
         GetFiniteElementEccentricity( id, eccentricity_list, referenceToElementData, sifDataReader);

         return FiniteElementFactory.Create( finite_element_nodes, elementDataDefinition, referenceToElementData,
            material_list, section_list, eccentricity_list, orientation_list);
      } // if

      // Reached only when the GELMNT1 or GELREF1 record count for the element is not exactly 1.
      throw new ApplicationException( "FiniteElementCreator.GetFiniteElement -- Errors in finite element data structures.");
   }


   /// <summary>
   /// Create FiniteElement material list for a SIF data reader and a given element number.
   /// </summary>
   private static List<ISesamCoreMaterial> GetFiniteElementMaterial( long[] id, IElementDataDefinition gelmnt1, 
      IReferenceToElementData gelref1, ISifDataReader sifDataReader)
   {
      List<ISesamCoreMaterial> materials = [];

      // A material number of zero or less returns an empty list without reading any records.
      if (gelref1.MaterialNumber > 0)
      {
         id[0] = gelref1.MaterialNumber;
         // MISOSEL is tried first, and MORSMEL is read only when no MISOSEL record matches. More
         // than one match of either kind throws. No match of either kind returns an empty list.
         List<ISifData> isotropic_material = sifDataReader.ReadData( "MISOSEL ", id);
         if (isotropic_material.Count == 1)
         {
            materials.Add( SesamCoreMaterialFactory<IIsotropicMaterial>.Create( gelmnt1.SesamFiniteElementType, isotropic_material[0].Data, false));
         }
         else if (isotropic_material.Count > 1)
         {
            throw new ApplicationException("FiniteElementCreator.GetFiniteElementMaterial -- Errors in finite element data structures - MISOSEL material ambiguity.");            
         }
         else
         {
            List<ISifData> orthotropic_material = sifDataReader.ReadData( "MORSMEL ", id);            
            if (orthotropic_material.Count == 1)
            {
               materials.Add( new MorsmelCoreMaterial( orthotropic_material[0].Data));
            }
            else  if (orthotropic_material.Count > 1)
            {
               throw new ApplicationException("FiniteElementCreator.GetFiniteElementMaterial -- Errors in finite element data structures - MORSMEL material ambiguity.");
            }
         }
      } // if
      
      return materials;
   }


   /// <summary>
   /// Read FiniteElement section list for a SIF data reader and a given element number.
   /// </summary>
   private static void GetFiniteElementSection( long[] id, List<INodalSection> section, IReferenceToElementData gelref1, ISifDataReader sifDataReader)
   {
      List<int> cross_sections = gelref1.GeometryNumbers;
      // A 1D element must reference at least one geometry number; an empty list throws.
      if (cross_sections.Count < 1)
      {
         throw new ApplicationException("FiniteElementCreator.GetFiniteElementSection -- Errors in finite element data structures - cross-section data not found for 1D finite elements.");
      } // if

      foreach (int geometry_number in cross_sections)
      {
         // Every geometry number must be positive and must match exactly one GBEAMG record, or the
         // method throws. Sections are appended in GeometryNumbers order, so the caller's list
         // grows in place.
         if (geometry_number > 0)
         {
            id[0] = geometry_number;
            List<ISifData> beamg = sifDataReader.ReadData( "GBEAMG  ", id);
            if (beamg.Count == 1)
            {
               section.Add( NodalSectionFactory.Create( beamg[0].Data));
            }
            else
            {
               throw new ApplicationException("FiniteElementCreator.GetFiniteElementSection -- Errors in finite element data structures - illegal value on section count, count = " + beamg.Count.ToString( CultureInfo.InvariantCulture));
            }
         }
         else
         {
            throw new ApplicationException("FiniteElementCreator.GetFiniteElementSection -- Errors in finite element data structures - illegal value on section identifier, SectionNumber = "
               + geometry_number.ToString(CultureInfo.InvariantCulture));
         } // if
      } // foreach
   }


   /// <summary>
   /// Read FiniteElement beam orientation list for a SIF data reader and a given element number.
   /// </summary>
   private static void GetFiniteElementOrientation( long[] id, List<INodalBeamOrientation> orientation, IReferenceToElementData gelref1, ISifDataReader sifDataReader)
   {
      // Uses the same pattern as sections, applied to TransformationNumbers and GUNIVEC records.
      // Each number must be positive and match exactly one record, or the method throws.
      List<int> cross_sections = gelref1.TransformationNumbers;
      if (cross_sections.Count < 1)
      {
         throw new ApplicationException("FiniteElementCreator.GetFiniteElementOrientation -- Errors in finite element data structures - beam orientation data not found for 1D finite elements.");
      } // if

      foreach (int transformation_number in cross_sections)
      {
         if (transformation_number > 0)
         {
            id[0] = transformation_number;
            List<ISifData> gunivec = sifDataReader.ReadData( "GUNIVEC ", id);
            if (gunivec.Count == 1)
            {
               orientation.Add( NodalBeamOrientationFactory.Create( gunivec[0].Data));
            }
            else
            {
               throw new ApplicationException("FiniteElementCreator.GetFiniteElementOrientation -- Errors in finite element data structures - illegal value on beam orientation count, count = " + gunivec.Count.ToString( CultureInfo.InvariantCulture));
            }
         }
         else
         {
            throw new ApplicationException("FiniteElementCreator.GetFiniteElementOrientation -- Errors in finite element data structures - illegal value on beam orientation identifier, BeamOrientationNumber = "
               + transformation_number.ToString(CultureInfo.InvariantCulture));
         } // if
      } // foreach
   }


   /// <summary>
   /// Read FiniteElement eccentricity list for a SIF data reader and a given element number.
   /// </summary>
   private static void GetFiniteElementEccentricity( long[] id, List<INodalEccentricities> eccentricity, IReferenceToElementData gelref1, ISifDataReader sifDataReader)
   {
      List<int> cross_sections = gelref1.EccentricityNumbers;
      // An empty list adds nothing. A single entry adds one eccentricity if it is positive; a
      // single [0] adds nothing. With several entries, each one adds exactly one item, so the list
      // length matches the entry count. For example, [3, 0] gives the GECCEN 3 data and then a
      // placeholder.
      if (cross_sections.Count > 0)
      {
         if (cross_sections.Count == 1)
         {
            if (cross_sections[0] > 0)
            {
               InterpretFiniteElementEccentricity(cross_sections[0], id, eccentricity, sifDataReader);
            }
            // Else - return the empty list
         }
         else
         {
            foreach (int eccno in cross_sections)
            {
               if (eccno > 0)
               {
                  InterpretFiniteElementEccentricity( eccno, id, eccentricity, sifDataReader);
               }
               else
               {
                  // The placeholder has number -1 and zero offsets, and is passed true;
                  // FiniteElementBeamProperties tags such entries ZeroEccentricity.
                  eccentricity.Add( NodalEccentricitiesFactory.Create( new double[] {-1, 0.0, 0.0, 0.0}, true));
               } // if
            } // foreach
         } // if
      } // if
   }


   /// <summary>
   /// Read FiniteElement eccentricity list for a SIF data reader and a given element number.
   /// </summary>
   private static void InterpretFiniteElementEccentricity(int eccnoId, long[] id, List<INodalEccentricities> eccentricity, ISifDataReader sifDataReader)
   {
      // Overwrites the caller's shared id array in place.
      id[0] = eccnoId;
      List<ISifData> geccen = sifDataReader.ReadData( "GECCEN  ", id);
      // Exactly one GECCEN record must match, or the method throws with the count found.
      if (geccen.Count == 1)
      {
         eccentricity.Add( NodalEccentricitiesFactory.Create( geccen[0].Data));
      }
      else
      {
         throw new ApplicationException("FiniteElementCreator.InterpretFiniteElementEccentricity -- Errors in finite element data structures - illegal value on eccentricity count, count = " + geccen.Count.ToString( CultureInfo.InvariantCulture));
      }
   }


   /// <summary>
   /// Read the finite element's nodal structure from a SIF data reader and a 
   /// given element number.
   /// </summary>
   private static List<IFiniteElementNode> GetFiniteElementNodes( IElementDataDefinition gelmnt1, IReferenceToElementData gelref1, ISifDataReader sifDataReader)
   {
      // create nodal list
      List<IFiniteElementNode> finite_element_nodes = [];
      // Indexes the GeometryNumbers list; it advances only when every node has its own thickness
      // reference.
      int node_index = 0;

      if (Gelmnt1.Is2DElement(gelmnt1.SesamFiniteElementType))
      {
         List<int> refto_2de = gelref1.GeometryNumbers;
         if (refto_2de.Count < 1)
         {
            throw new ApplicationException("FiniteElementCreator.GetFiniteElementNodes -- Errors in finite element data structures - nodal thickness data not found for 2D finite element nodes.");
         } // if

         // If the number of geometry references equals the node count, each node uses the
         // reference at its own position. Otherwise every node uses the first one. With 4 nodes
         // and [7], all nodes use 7. With [7, 8, 9, 10], node i uses item i. With [7, 8], all
         // nodes use 7.
         bool same_nodaltik = refto_2de.Count == gelmnt1.ElementNodes.Length;
         foreach (int node_number in gelmnt1.ElementNodes)
         {
            finite_element_nodes.Add(FiniteElementNodeCreator.GetFiniteElementNode(node_number, sifDataReader, refto_2de[node_index], -1));
            if (same_nodaltik) 
            {
               node_index++; 
            }
         } // foreach
      }
      else
      {
         foreach (int node_number in gelmnt1.ElementNodes)
         {
            // Non-2D element nodes are created with -1 as their thickness reference.
            finite_element_nodes.Add(FiniteElementNodeCreator.GetFiniteElementNode(node_number, sifDataReader, -1, -1));
         } // foreach
      } // if

      return finite_element_nodes;      
   }
}
