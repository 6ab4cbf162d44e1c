/*
 * Translates a bilge keel concept into strip-model script in three stages that share state on
 * Translator.HydroModel. The constructor records the keel's strip model and resets the shared
 * point lists. It then collects the midpoint of every strip that overlaps the keel's x range. Each
 * addCoordinate call pairs the next midpoint with a vertical value. setKidTag pads the points out
 * to the keel ends and emits the script. The constructor itself returns nothing: its width line
 * waits in a stored builder that setKidTag appends to and returns, so coordinates must be added
 * after the constructor and before setKidTag.
 */
using GALDALOR.HydroD.HydroModeling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

public class BilgeKeel : H4ConceptBase
{
    public BilgeKeel()
    {
        LineTranslators.Add("setBilgeKeelMethod", TranslateMethod_setBilgeKeelMethod);
		LineTranslators.Add("addCoordinate", TranslateMethod_addCoordinate);
        LineTranslators.Add("setKidTag", TranslateMethod_setKidTag);
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Expects at least four arguments: the strip model name, the two keel end x values with
        // units, and the maximum width. The width is passed whole to UnitTranslator.
        var parameters = GetParameters(dataInfo);
        var stripModelName = parameters[0].Trim();
        var xBow = parameters[1].Trim();
        var xStern = parameters[2].Trim();
        var widthMax = parameters[3].Trim();
        var (valueBow, unitBow) = GetValueUnit(xBow);
        var (valueStern, unitStern) = GetValueUnit(xStern);
        // Shared state on HydroModel holds one keel at a time. A second keel overwrites
        // Xbow/Xstern and starts the point lists afresh.
        Translator.HydroModel.BilgeKeelToStripModelDict[conceptName] = stripModelName;
        Translator.HydroModel.BilgeKeelXList.Clear();
        Translator.HydroModel.BilgeKeelPoints.Clear();
        Translator.HydroModel.BilgeKeelPointIndex = -1;
        Translator.HydroModel.BilgeKeelXbow = valueBow;
        Translator.HydroModel.BilgeKeelXstern = valueStern;
        // The keel ends may come in either order, so the overlap test uses their min and max.
        var maxx = Math.Max(valueBow, valueStern);
        var minx = Math.Min(valueBow, valueStern);
        foreach(var strip in Translator.HydroModel.Strips)
        {
            var stripXbow = strip.Item1;
            var stripXstern = strip.Item2;
            var stripMaxx = Math.Max(stripXbow, stripXstern);
            var stripMinx = Math.Min(stripXbow, stripXstern);
            // A strip is skipped only when it lies wholly outside the keel, and touching counts as
            // overlap. Example: for a keel from 2 to 10, strip 0 to 4 is kept, while strip 12 to
            // 14 is skipped because 10 < 12.
            if(minx > stripMaxx || maxx < stripMinx)
            {
                continue;
            } 
            // Each overlapping strip adds its midpoint, so strip 0 to 4 adds 2. The list follows
            // the order of HydroModel.Strips, and addCoordinate consumes it by position.
            var bkx = (stripXbow + stripXstern) / 2d;
            Translator.HydroModel.BilgeKeelXList.Add(bkx);
        }
	    var builder = new StringBuilder();
        builder.AppendLine($"{stripModelName}.{nameof(Strip.Properties.BilgeWidth)} = {UnitTranslator.Translate(widthMax)};");
	    // The width line is kept only if the strip model already has a translation entry.
	    // Otherwise it is dropped, and setKidTag later returns nothing for this keel.
	    if(Translator.HydroModel.StripModelToTranslationDict.ContainsKey(stripModelName))
	    {
	    	Translator.HydroModel.BilgeKeelToTranslationDict[conceptName] = builder;
	    }
        return string.Empty;
    }

    public string TranslateMethod_setBilgeKeelMethod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Stores the raw argument text under the hydro model that owns the keel's strip model. If
        // either lookup fails the call does nothing, and a later call for the same hydro model
        // replaces the value.
        if(Translator.HydroModel.BilgeKeelToStripModelDict.TryGetValue(conceptName, out var stripModelName))
        {
            if(Translator.HydroModel.StripModelToHydroModelDict.TryGetValue(stripModelName, out var hydoModelName))
            {
                Translator.Workspace.HydroModelToBilgeKeelMethodDict[hydoModelName] = dataInfo;
            }
        }
        return string.Empty;
    }

	public string TranslateMethod_addCoordinate(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
	{
		var parameters = GetParameters(dataInfo);
		// Only the second argument, the vertical position, is read; the longitudinal position
		// comes from the strip midpoints instead.
		var verticalStr =  parameters[1].Trim();
		var (vertical, unit) = GetValueUnit(verticalStr);
        // The index advances on every call, so the nth addCoordinate call takes the nth midpoint.
        // Calls beyond the number of overlapping strips store no point.
        Translator.HydroModel.BilgeKeelPointIndex++;
        var ind = Translator.HydroModel.BilgeKeelPointIndex;
        if(ind < Translator.HydroModel.BilgeKeelXList.Count)
        {
            if(Translator.HydroModel.BilgeKeelToStripModelDict.TryGetValue(conceptName, out var stripModelName))
            {
                var longitudinal = Translator.HydroModel.BilgeKeelXList[ind];
                Translator.HydroModel.BilgeKeelPoints.Add(new Tuple<double, double>(longitudinal, vertical));
            }
        }
		return string.Empty;
	}

    public string TranslateMethod_setKidTag(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
	    // Each guard returns an empty string, so no keel script appears unless the constructor
	    // registered this keel and kept its builder.
	    if(!Translator.HydroModel.BilgeKeelToStripModelDict.TryGetValue(conceptName, out var stripModelName))
	    {
		    return string.Empty;
	    }
    	if(!Translator.HydroModel.StripModelToTranslationDict.ContainsKey(stripModelName)) 
    	{
    		return string.Empty;
    	}
    	StringBuilder builder = null;
	    if(!Translator.HydroModel.BilgeKeelToTranslationDict.TryGetValue(conceptName, out builder))
    	{
    		return string.Empty;
    	}
    	if(builder == null)
		{
			return string.Empty;
		}
        // Points are sorted by x because their midpoints follow strip order, not position along
        // the hull.
        var points = Translator.HydroModel.BilgeKeelPoints.OrderBy(x => x.Item1).ToList();
        if(points.Count == 0)
        {
            return string.Empty; 
        }
        // Extends the points to both keel ends, using the vertical of the nearest point. Example:
        // ends 10 and 2 give bow 2 and stern 10. Points (4,1), (6,1.5), (8,2) become (2,1), (4,1),
        // (6,1.5), (10,2), (8,2), which sort into five items at x 2, 4, 6, 8, 10.
        var stern = Math.Max(Translator.HydroModel.BilgeKeelXbow, Translator.HydroModel.BilgeKeelXstern);
        var bow = Math.Min(Translator.HydroModel.BilgeKeelXbow, Translator.HydroModel.BilgeKeelXstern);
        var pointsExtended = new List<Tuple<double, double>>();
        for(int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            var longitudinal = point.Item1;
            var vertical = point.Item2;
            // With a single point only this branch runs, adding the bow end and, if it lies past
            // the bow, the point itself.
            if(i == 0)
            {
                pointsExtended.Add(new Tuple<double, double>(bow, vertical));
                if(longitudinal > bow) {
                    pointsExtended.Add(new Tuple<double, double>(longitudinal, vertical));
                }
            } 
            else if(i == points.Count - 1) 
            {
                pointsExtended.Add(new Tuple<double, double>(stern, vertical));
                if(longitudinal < stern)
                {
                    pointsExtended.Add(new Tuple<double, double>(longitudinal, vertical));
                }
            } 
            else 
            {
                pointsExtended.Add(new Tuple<double, double>(longitudinal, vertical));
            }
        }
        var unit = Translator.Workspace.LengthUnit;
        // Sorted again because the stern end was inserted ahead of the last point.
        var pointsExtendedOrdered = pointsExtended.OrderBy(x => x.Item1).ToList();
        for(int i = 0; i < pointsExtendedOrdered.Count; i++)
        {
            var point = pointsExtendedOrdered[i];
            builder.AppendLine($"{stripModelName}.{nameof(Strip.Properties.BilgeKeelSpecified)}.Add(new {nameof(BilgeItem)}());");
            // Numbers use the invariant culture, so the decimal separator is a point, and each is
            // followed by the workspace length unit.
            builder.AppendLine($"{stripModelName}.{nameof(Strip.Properties.BilgeKeelSpecified)}[{i}].{nameof(BilgeItem.Properties.X)} = {point.Item1.ToString(CultureInfo.InvariantCulture)} {unit};");
            builder.AppendLine($"{stripModelName}.{nameof(Strip.Properties.BilgeKeelSpecified)}[{i}].{nameof(BilgeItem.Properties.Z)} = {point.Item2.ToString(CultureInfo.InvariantCulture)} {unit};");
        }
        // The stored builder is returned, so the constructor's width line comes before the items.
        return builder.ToString();
    }
}
