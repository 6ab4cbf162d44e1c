/*
 * Translates a section curve into a PatchSection concept and its SectionPoint items.
 * TranslateConstructor emits the constructor and starts a per-concept point counter in
 * Translator.Workspace at 0. Each addPosition call emits one SectionPoint at the counter's index
 * and then advances it, so the constructor must be translated before any position.
 */
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class SectionCurve : H4ConceptBase
    {
      public SectionCurve() : base()
      {
        LineTranslators.Add(
          "setActive",
          TranslateProperty_setActive
        );

        LineTranslators.Add(
          "addPosition",
          TranslateProperty_addPosition
        );

      }

      public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
      {
        var parameters = GetParameters(dataInfo);
        // The first parameter is taken as the HydroModel variable passed to the PatchSection
        // constructor.
        string hydroModelName = parameters[0].Trim();

        StringBuilder sb = new StringBuilder();
        
        string js = string.Format(
          "{0} = new PatchSection({1}, \"{0}\");", conceptName, hydroModelName);
      
        sb.AppendLine(js);   
        
        Translator.Workspace.SectionPointToSectionCurve[conceptName] = dataInfo;
        // Restarting at 0 here means a repeated constructor with the same concept name numbers its
        // points from 0 again.
        Translator.Workspace.NumberOfSectionPointsAddedToSectionCurveDict[conceptName] = 0;
        
        return sb.ToString();
      }

      private string TranslateProperty_setActive(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
      {
        var parameters = GetParameters(dataInfo);
        // The value is copied verbatim, so "true" gives "Curve1.Active = true;" for a concept
        // named Curve1.
        string active = parameters[0].Trim();
        StringBuilder sb = new StringBuilder();
        
        string js = conceptName + ".Active = " + active + ";"; 
        sb.AppendLine(js);
        return sb.ToString();
      }
      
      private string TranslateProperty_addPosition(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
      {
        _ = Translator.Workspace.SectionPointToSectionCurve[conceptName];
        var sb = new StringBuilder();
        sb.AppendLine($"{conceptName}.SectionPoints.Add(new SectionPoint());");
        // Everything before the first '(' is index 0 and the three coordinates are indices 1 to 3,
        // each trimmed below.
        var parameters = dataInfo.Split(new char[] {',', '(', ')'});
        var x = parameters[1].Trim();
        var y = parameters[2].Trim();
        var z = parameters[3].Trim();
        // Read before the increment below, so the first point gets index 0 and the second gets 1.
        int positionIndex = Translator.Workspace.NumberOfSectionPointsAddedToSectionCurveDict[conceptName];
        sb.AppendLine($"{conceptName}.SectionPoints[{positionIndex}].X = {x};");
        sb.AppendLine($"{conceptName}.SectionPoints[{positionIndex}].Y = {y};");
        sb.AppendLine($"{conceptName}.SectionPoints[{positionIndex}].Z = {z};");
        

        Translator.Workspace.NumberOfSectionPointsAddedToSectionCurveDict[conceptName]++;


        return sb.ToString();
      }


    }
}
