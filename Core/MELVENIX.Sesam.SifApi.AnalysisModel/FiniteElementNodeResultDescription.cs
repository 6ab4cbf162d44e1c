/*
 * Immutable value describing one nodal result component by number, name and description, formatted
 * by ToString(CultureInfo) as "number - name: description".
 */
using System.Globalization;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public readonly struct FiniteElementNodeResultDescription
    {
        public FiniteElementNodeResultDescription(int componentNumber, string componentName, string componentDescription)
        {
            ComponentNumber = componentNumber;
            ComponentName = componentName;
            ComponentDescription = componentDescription;
        }

        public int ComponentNumber { get; }
        public string ComponentName { get; }
        public string ComponentDescription { get; }

        /// <summary>
        /// Only the integer part varies with the culture, because string.ToString(IFormatProvider)
        /// returns the same string. A null name or description throws NullReferenceException here.
        /// </summary>
        public string ToString(CultureInfo cultureInfo)
        {
            return $"{ComponentNumber.ToString(cultureInfo)} - {ComponentName.ToString(cultureInfo)}: {ComponentDescription.ToString(cultureInfo)}";
        }
    }
}
