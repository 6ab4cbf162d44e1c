/*
 * Registers the geometry, color and fraction types used in scripts twice: on an IScriptBuilder,
 * each with a lambda that rebuilds a value from its components, and on an IScriptingService as
 * known types only. Separate methods add workspace history items and a double formatter.
 */
using System.Globalization;
using GALDALOR.Sesam.Commons.Quantities;
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.One.Geometry;
using GALDALOR.Commons.ModelCore;
using Fraction = QuantityTypes.Fraction;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public static class ScriptBuilderExtensions
    {
        public static void RegisterCommonTypes(this IScriptBuilder scriptBuilder)
        {
            scriptBuilder.RegisterType<Position3D>(p => new Position3D(p.X, p.Y, p.Z));
            scriptBuilder.RegisterType<Direction3D>(d => new Direction3D(d.X, d.Y, d.Z));
            scriptBuilder.RegisterType<Rectangle3D>(r => new Rectangle3D(r.X, r.Y, r.Z, r.SizeX, r.SizeY, r.SizeZ));
            scriptBuilder.RegisterType<Vector>(v => new Vector(v.X, v.Y));
            // The Geometry Vector is named in full so it is registered apart from the unqualified
            // Vector above.
            scriptBuilder.RegisterType<OBBEBEX.One.Geometry.Vector>(v => new OBBEBEX.One.Geometry.Vector(v.X, v.Y));
            scriptBuilder.RegisterType<Vector3D>(v => new Vector3D(v.X, v.Y, v.Z));
            // FromArgb takes alpha first, so transparency is carried over too.
            scriptBuilder.RegisterType<Color>(c => Color.FromArgb(c.A, c.R, c.G, c.B));
            scriptBuilder.RegisterType<Fraction>(p => new Fraction(p.Value));
        }

        public static void RegisterDoubleFormatter(this IScriptBuilder scriptBuilder)
        {
            // One formatter is built per call and captured by the lambda, so every double
            // formatted afterwards shares it; the invariant culture keeps output the same on any
            // locale.
            DoubleFormatter formatter = new DoubleFormatter(100000, 0.1, 10);
            scriptBuilder.RegisterFormatter(typeof(double), x => formatter.Format(CultureInfo.InvariantCulture, (double)x));
        }

        public static void RegisterWorkspaceTypes(this IScriptBuilder scriptBuilder)
        {
            // The lambda ignores the item's properties, so the rebuilt value is a new default
            // instance.
            scriptBuilder.RegisterType<WorkspaceHistoryItem>(x => new WorkspaceHistoryItem());
        }

        public static void RegisterCommonTypes(this IScriptingService scriptingService)
        {
            // Lists the same eight types as the IScriptBuilder overload above.
            scriptingService.AddKnownType(typeof(Position3D));
            scriptingService.AddKnownType(typeof(Direction3D));
            scriptingService.AddKnownType(typeof(Rectangle3D));
            scriptingService.AddKnownType(typeof(Vector));
            scriptingService.AddKnownType(typeof(OBBEBEX.One.Geometry.Vector));
            scriptingService.AddKnownType(typeof(Vector3D));
            scriptingService.AddKnownType(typeof(Color));
            scriptingService.AddKnownType(typeof(Fraction));
        }

        public static void RegisterWorkspaceTypes(this IScriptingService scriptingService)
        {
            scriptingService.AddKnownType(typeof(WorkspaceHistoryItem));
        }
    }
}
