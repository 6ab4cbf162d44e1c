using MELVENIX.Sesam.Core.Directives;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create
{
    /// <summary>
    /// Directive WELD-NORMAL-LINE for fatigue.
    /// Here you can define a weld normal line and choose a name.
    /// </summary>
    public class WeldNormalLine : ExecutionDirective<ICreatable>
    {
        /// <summary>
        /// Gets/Sets the selection type for weld normal line.
        /// </summary>
        public WeldNormalLineSelectionType SelectionType { get; set; } = WeldNormalLineSelectionType.Unknown;

        /// <summary>
        /// Gets or sets the name of the Weld Normal Line.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the text for the Weld Normal Line.
        /// </summary>
        /// <remarks>
        /// NOTE: 05 May 2021 - This attribute is to be used only when consuming Orcaflex FatigueAnalysis positions. No validation for length of text 
        /// should be made if this is OrcaflexFatigue, since length of this attribute is the default of 128 characters
        /// </remarks>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the method type for the Weld Normal Line.
        /// </summary>
        public WeldNormalLineMethodType MethodType { get; set; } = WeldNormalLineMethodType.Unknown;

        /// <summary>
        /// Gets or sets the definition of the weld normal line.
        /// </summary>
        public IWeldNormalLineDefinition WeldLineDefinition { get; set; }

        /// <summary>
        /// Gets or sets the orientation of the weld normal line.
        /// </summary>
        public double Alpha { get; set; } = 0;

        /// <summary>
        /// Gets the directive command.
        /// </summary>
        /// <returns>The directive command.</returns>
        public override string GetMoniker()
        {
            // Each token after the name is prefixed with the command spacing, so the order of
            // appends below is the order the program reads the arguments in.
            StringBuilder sb = new StringBuilder();

            // The name is checked before anything is appended, so an invalid name throws without
            // producing a partial command. The pattern already limits length to 1 to 128, so an
            // empty name fails here too.
            string strName = (Name.Length <= 128 && Regex.Match(Name, "^[0-9a-zA-Z_-]{1,128}$").Success) ? Name : throw new Exception("The maximum number of characters for parameter 'Name' is 128. Allowed characters: 'A-Z', 'a-z', '0-9', '_', '-'.");
            // Alpha must fit in a single-precision range; a double outside it, such as 1e40,
            // throws even when the value would not be written.
            string strAlpha = (Alpha >= Single.MinValue && Alpha <= Single.MaxValue) ? Alpha.ToString(Constants.SesamNumberFormat) : throw new Exception($"The value of parameter 'Alpha' should be between {Single.MinValue} and {Single.MaxValue}");
            // The text is always quoted, even when empty, so an empty Text still emits a pair of
            // quotes as a positional argument.
            string strText = $"\"{Text}\"";

            sb.Append($"{Constants.SpaceAfterCommand}{strName}");
            
            // An Unknown method writes no keyword at all, leaving the choice to the program.
            if(MethodType == WeldNormalLineMethodType.SectorStress)
            {
                sb.Append($" SECTOR-STRESS");
            }
            else if(MethodType == WeldNormalLineMethodType.AreaStress)
            {
                sb.Append($" AREA-STRESS");
            }

            // An Unknown selection type likewise emits nothing.
            if (SelectionType == WeldNormalLineSelectionType.Only)
                sb.Append($"{Constants.SpaceAfterCommand}ONLY");
            else if (SelectionType == WeldNormalLineSelectionType.Include)
                sb.Append($"{Constants.SpaceAfterCommand}INCLUDE");
            else if (SelectionType == WeldNormalLineSelectionType.Exclude)
                sb.Append($"{Constants.SpaceAfterCommand}EXCLUDE");

            sb.Append($"{Constants.SpaceAfterCommand}{strText}");

            // Alpha is written only when it is non-zero, so an explicit zero and the default
            // produce the same command.
            if(Alpha != 0)
                sb.Append($"{Constants.SpaceAfterCommand}{Constants.Operators.NameValueSeparator}ALPHA{Constants.Operators.NameValueSeparator}{strAlpha}"); 

            if(WeldLineDefinition is WeldNormalLineDefinitionNodes nodes)
            { 
                sb.Append($"{Constants.SpaceAfterCommand}{Constants.Operators.NameValueSeparator}FROM-NODES");

                // Zero is the unset value for Node1 and throws, but a negative Node1 passes
                // through unchanged.
                string strFromNode = nodes.Node1 is not 0 ? nodes.Node1.ToString() : throw new Exception("The mandatory input number for WeldNormalLineDefinitionNodes is 'Node1'.");
                sb.Append($"{Constants.SpaceAfterCommand}{strFromNode}");

                // Node2 is optional; zero or any negative value omits it.
                if(nodes.Node2 > 0)
                    sb.Append($"{Constants.SpaceAfterCommand}{nodes.Node2}");
            }
            else if(WeldLineDefinition is WeldNormalLineDefinitionCoordinates coordinates)
            {
                sb.Append($"{Constants.SpaceAfterCommand}{Constants.Operators.NameValueSeparator}FROM-COORDINATES");

                double X1 = coordinates.Point1Coordinates.Item1;
                double Y1 = coordinates.Point1Coordinates.Item2;
                double Z1 = coordinates.Point1Coordinates.Item3;

                // Double.MinValue marks an unset coordinate, since the tuple defaults to that
                // value in every component.
                if (X1 is Double.MinValue || Y1 is Double.MinValue || Z1 is Double.MinValue)
                    throw new Exception("The mandatory input for WeldNormalLineDefinitionCoordinates is a tuple '(X1,Y1,Z1)'.");

                // Coordinates use default double formatting here, not the Sesam number format used
                // for Alpha.
                sb.Append(FormattableString.Invariant($"{Constants.SpaceAfterCommand}({X1},{Y1},{Z1})"));

                // The level keyword is mandatory after the first point; an Unknown coordinate type
                // throws.
                if(coordinates.CoordinateType is WeldNormalLineDefinitionCoordinates.CoordinateSelectionType.CurrentSuperElement)
                    sb.Append($" THIS-LEVEL");
                else if(coordinates.CoordinateType is WeldNormalLineDefinitionCoordinates.CoordinateSelectionType.TopLevelSuperElement)
                    sb.Append($" TOP-LEVEL");
                else
                    throw new Exception("The mandatory tuple for WeldNormalLineDefinitionCoordinates is a (X1,Y1,Z1) and either TopLevel / ThisLevel.");

                double X2 = coordinates.Point2Coordinates.Item1;
                double Y2 = coordinates.Point2Coordinates.Item2;
                double Z2 = coordinates.Point2Coordinates.Item3;
                // Only X2 decides whether the second point is present; once it is set, Y2 and Z2
                // must also be set.
                if (X2 is not Double.MinValue)
                {
                    if(Y2 is Double.MinValue || Z2 is Double.MinValue)
                        throw new Exception("The mandatory input for WeldNormalLineDefinitionCoordinates is a tuple '(X2,Y2,Z2)'.");
                    
                    sb.Append(FormattableString.Invariant($"{Constants.SpaceAfterCommand}({X2},{Y2},{Z2})"));
                    // The second point repeats the same level keyword as the first, because both
                    // share one CoordinateType.
                    if (coordinates.CoordinateType is WeldNormalLineDefinitionCoordinates.CoordinateSelectionType.CurrentSuperElement)
                        sb.Append($" THIS-LEVEL");
                    else if (coordinates.CoordinateType is WeldNormalLineDefinitionCoordinates.CoordinateSelectionType.TopLevelSuperElement)
                        sb.Append($" TOP-LEVEL");
                    else
                        throw new Exception("The mandatory tuple for WeldNormalLineDefinitionCoordinates is a (X1,Y1,Z1) and either TopLevel / ThisLevel.");
                }
            }
            else
                throw new Exception("WeldNormalLine Create directive is missing its definition; supported definitions are based on nodes or coordinates.");

            // When the definition is null or of another type, the method has already thrown before
            // reaching this line.
            return sb.ToString();

        }
    }



    /// <summary>
    /// Selection type on the directive.
    /// </summary>
    public enum WeldNormalLineSelectionType
    {
        /// <summary>
        /// Create ONLY a new WeldNormalLine.
        /// </summary>
        Only,

        /// <summary>
        /// Create a or Include a WeldNormalLine.
        /// </summary>
        Include,

        /// <summary>
        /// Exclude a new WeldNormalLine.
        /// </summary>
        Exclude,

        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// The parameter WeldLineMethodType
    /// </summary>
    public enum WeldNormalLineMethodType
    {
        /// <summary>
        /// Calculates the nominal sector and area stress.
        /// </summary>
        SectorStress,

        /// <summary>
        /// Recovers the area stress, if available.
        /// </summary>
        AreaStress,

        /// <summary>
        /// Unknown method type.
        /// </summary>
        Unknown
    }
}
