/*
 * Translates sectional load definitions into LoadCrossSections concepts, each holding one interval
 * per sectional load. Loads on one HydroModel with the same plane, side and in-plane reference
 * coordinates share a key in a per-HydroModel dictionary in Translator.Workspace. Only the first
 * load for a key emits the LoadCrossSections constructor and settings. Every load then adds an
 * interval positioned at its coordinate normal to the plane. Requests for sectional mass, added
 * mass, damping and excitation components are only reported as not supported.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class SectionalLoad : H4ConceptBase
    {

      public SectionalLoad() : base()
      {
          LineTranslators.Add(
              "sectionalLoadComponents",
              TranslateMethod_sectionalLoadComponents
          );
      }

      private string TranslateMethod_sectionalLoadComponents(string conceptName ,string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
      {
        // Convert.ToBoolean accepts "true" or "false" in any letter case, and false records
        // nothing; other text throws FormatException.
        if (Convert.ToBoolean(dataInfo))
        {
          AddNotSupportedInfo("LoadCrossSection->sectionalLoadComponents(true)",
            "Calculation of sectional mass, added mass, damping and excitation forces is not supported.");
        }
        
        return string.Empty;
       
      }
      /// <summary>
      /// Builds the grouping key by concatenating plane, side and the three coordinates, with the
      /// one normal to the plane replaced by "0 m". For example, plane YZ, side "true", y "2 m" and
      /// z "5 m" give "GeoEnumsYZPlanetrue0 m2 m5 m" whatever x is. An unrecognised plane gives
      /// only plane plus side.
      /// </summary>
      private static string GetSectionalLoadInfo(string plane, string side, string x, string y, string z)
      {
        string info = string.Empty;
        info += plane + side;
        string zeroPointPos = "0 m";

        if (plane.Equals("GeoEnumsYZPlane"))
        {
          info += zeroPointPos + y + z;
        }
        else
        {
          if (plane.Equals("GeoEnumsXYPlane"))
          {
            info += x + y + zeroPointPos;
          }
          else
          {
            if (plane.Equals("GeoEnumsXZPlane"))
            {
              info += x + zeroPointPos + z;
            }
          }
        }
        return info;
      }
      public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
      {
        
        // Splits on comma plus space: index 0 is the HydroModel, 2 the plane and 3 the side, while
        // the point is parsed separately from the whole text.
        string[] parameters = dataInfo.Split(new[] { ", " }, System.StringSplitOptions.RemoveEmptyEntries);
        string hydroModelName = parameters[0].Trim();
        string plane = parameters[2].Trim();
        string side = parameters[3].Trim();

        var point = PointTranslator.Parse(dataInfo);
        string x = point.X;
        string y = point.Y;
        string z = point.Z;
        
        StringBuilder sb = new StringBuilder();
        // The inner dictionary for a HydroModel is created on first use and kept in Workspace, so
        // numbering carries over between SectionalLoad concepts.
        if (!Translator.Workspace.HydroModelToSectionalLoadInfoToLoadCrossSectionsNameDictionary.ContainsKey(hydroModelName))
        {
          Translator.Workspace.HydroModelToSectionalLoadInfoToLoadCrossSectionsNameDictionary.Add(hydroModelName, new Dictionary<string, LoadCrossSectionsNameNumber>());
        }
        
        var nameToNumberDictionary = Translator.Workspace.HydroModelToSectionalLoadInfoToLoadCrossSectionsNameDictionary[hydroModelName];
        var crossSectionKey = GetSectionalLoadInfo(plane, side, x, y, z);
        if (!nameToNumberDictionary.ContainsKey(crossSectionKey))
        {
          // Names are numbered per HydroModel in order of first use, for example the third
          // distinct key gives "LoadCrossSections3". The script variable is prefixed with the
          // HydroModel name so that it is unique across HydroModels.
          var loadCrossSectionsDisplayName = "LoadCrossSections" + (nameToNumberDictionary.Count+1);
          var loadCrossSectionsName = hydroModelName + "_" + loadCrossSectionsDisplayName;
          nameToNumberDictionary.Add(crossSectionKey, new LoadCrossSectionsNameNumber(loadCrossSectionsName));
          sb.AppendLine($"{loadCrossSectionsName} = new LoadCrossSections({hydroModelName}, \"{loadCrossSectionsDisplayName}\");");
          // "GeoEnumsXZPlane" becomes SectionPlaneType.XZ, and side "true" becomes Positive while
          // "false" becomes Negative.
          sb.AppendLine($"{loadCrossSectionsName}.SectionPlaneType = SectionPlaneType.{plane.Replace("GeoEnums", string.Empty).Replace("Plane", string.Empty)};");
          sb.AppendLine($"{loadCrossSectionsName}.IntegrationSide = IntegrationSide.{side.Replace("true", "Positive").Replace("false", "Negative")};");
          string zeroPointPos = "0 m";
          // The reference point takes the load's in-plane coordinates and 0 m for the coordinate
          // normal to the plane, the same values that form the key.
          if (plane.Equals("GeoEnumsYZPlane"))
          {
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointX = {zeroPointPos};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointY = {y};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointZ = {z};");
          }
          else if(plane.Equals("GeoEnumsXYPlane"))
          {
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointX = {x};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointY = {y};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointZ = {zeroPointPos};");
            
          }
          else if(plane.Equals("GeoEnumsXZPlane"))
          {
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointX = {x};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointY = {zeroPointPos};");
            sb.AppendLine($"{loadCrossSectionsName}.ReferencePointZ = {z};");
          }
        }
        
        
        var loadCrossSectionsNameForSectionalLoad = nameToNumberDictionary[crossSectionKey].LoadCrossSectionsName;
        var loadCrossSectionsNumber = nameToNumberDictionary[crossSectionKey].LoadCrossSectionsNumber;
       
        // The coordinate normal to the plane gives the interval position: x for YZ, z for XY and y
        // for XZ, with x kept for an unrecognised plane.
        string position = x;
        if (plane.Equals("GeoEnumsYZPlane"))
        {
          position = x;
        }
        else if(plane.Equals("GeoEnumsXYPlane"))
        {
          position = z;
        }
        else if(plane.Equals("GeoEnumsXZPlane"))
        {
          position = y;
        }
        sb.AppendLine($"{loadCrossSectionsNameForSectionalLoad}.Sections.Add(new LoadCrossSectionsInterval());");
        // Setting from equal to to, with a 1 m step, describes a single section at that position.
        sb.AppendLine($"{loadCrossSectionsNameForSectionalLoad}.Sections[{loadCrossSectionsNumber}].FromPosition = {position};");
        sb.AppendLine($"{loadCrossSectionsNameForSectionalLoad}.Sections[{loadCrossSectionsNumber}].ToPosition = {position};");
        sb.AppendLine($"{loadCrossSectionsNameForSectionalLoad}.Sections[{loadCrossSectionsNumber}].Step = 1 m;");
        // Advanced after use, so the next load sharing this key writes the next interval index.
        nameToNumberDictionary[crossSectionKey].LoadCrossSectionsNumber++;
        return sb.ToString();
      }
    }
}
