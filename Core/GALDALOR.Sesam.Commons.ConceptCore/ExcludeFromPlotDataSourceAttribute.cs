/*
 * Class marker with no data; only its presence carries meaning.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Class)]
public class ExcludeFromPlotDataSourceAttribute : Attribute
{
}
