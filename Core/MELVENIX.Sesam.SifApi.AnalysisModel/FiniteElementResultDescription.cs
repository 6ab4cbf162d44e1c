/*
 * Immutable value describing one element result component. It can be built from an RdstressCompRef
 * enum value or from an explicit number, name and description, and is formatted as "number - name:
 * description".
 */
using System.Globalization;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public readonly struct FiniteElementResultDescription
    {
        /// <summary>
        /// The number is the enum's underlying integer and the name is its member name. An
        /// undefined value yields its digits as the name. The description comes from
        /// RdstressCompRefDescription in CoreDefinitions.
        /// </summary>
        public FiniteElementResultDescription(RdstressCompRef component)
        {
            ComponentNumber = (int)component;
            ComponentName = component.ToString();
            ComponentDescription = RdstressCompRefDescription(component);
        }

        public FiniteElementResultDescription(int componentNumber, string componentName, string componentDescription)
        {
            ComponentNumber = componentNumber;
            ComponentName = componentName;
            ComponentDescription = componentDescription;
        }

        public int ComponentNumber { get; }
        public string ComponentName { get; }
        public string ComponentDescription { get; }

        /// <summary>
        /// Only the integer part uses the culture. A null name or description, possible through the
        /// explicit constructor, throws NullReferenceException.
        /// </summary>
        public string ToString(CultureInfo cultureInfo)
        {
            return $"{ComponentNumber.ToString(cultureInfo)} - {ComponentName.ToString(cultureInfo)}: {ComponentDescription.ToString(cultureInfo)}";
        }
    }
}
