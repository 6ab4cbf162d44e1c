/*
 * Sets up scripting for the shell. An IScriptBuilder is given common and workspace types, a double
 * formatter and a formatter for each exported concrete quantity type. If an IScriptingService is
 * available, it then gets namespaces, the scripting environment as a global object and the same
 * type groups. One shared routine also builds formatters that turn quantities into JavaScript or
 * Python text, writing NaN and infinities with the display unit symbol.
 */
using System;
using System.Globalization;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.Scripting;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.Quantities;
using QuantityTypes;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell;

internal static partial class ScriptingConfigurationExtensions
{
    /// <summary>
    /// Builder setup always runs. Only the service part depends on TryResolve finding an
    /// IScriptingService.
    /// </summary>
    public static void ConfigureScripting(this IContainerAdapter containerAdapter)
    {
        var scriptBuilder = containerAdapter.Resolve<IScriptBuilder>();
        ConfigureScriptBuilder(scriptBuilder);

        // The builder is configured once before and once after IAssemblyProvider is registered
        // with DependencyService.Current, so the second pass runs with that registration in place.
        DependencyService.Current
            .Register(typeof(IAssemblyProvider), typeof(AssemblyProvider));

        ConfigureScriptBuilder(scriptBuilder);

        var scriptingService = containerAdapter.TryResolve<IScriptingService>();

        if (scriptingService == null)
        {
            return;
        }

        scriptingService.AddNamespace("System");
        scriptingService.AddNamespace("System.Diagnostics");
        scriptingService.AddNamespace("System.IO");
        scriptingService.AddNamespace("System.Text");

        // Resolve is used here rather than TryResolve, yet a null result is still tolerated by
        // skipping the global object.
        var scriptingEnvironment = containerAdapter.Resolve<IScriptingEnvironment>();
        if (scriptingEnvironment != null)
        {
            scriptingService.AddGlobalObject(scriptingEnvironment);
        }

        scriptingService.AddNamespace("System.Windows");

        scriptingService.RegisterCommonTypes();
        scriptingService.RegisterWorkspaceTypes();
    }

    /// <summary>
    /// Non-finite values become a NaN or Infinity literal followed by the unit symbol; for example,
    /// a positive infinite value whose display symbol is m gives "Infinity m". Finite values go
    /// through FormatHelper.FormatJs with the invariant culture.
    /// </summary>
    public static Func<object, string> FunctionJsFormatter(Type type)
    {
        return CreateQuantityFormatter(
            type,
            unit => $"NaN {unit}",
            unit => $"Infinity {unit}",
            unit => $"-Infinity {unit}",
            unit => $"Infinity {unit}",
            (doubleFormatter, quantity) => FormatHelper.FormatJs(doubleFormatter, CultureInfo.InvariantCulture, UnitProvider.Default, quantity));
    }

    /// <summary>
    /// Same scheme as the JavaScript formatter, but non-finite values are written as a Python float
    /// times Unit, for example "float('-inf') * Unit('m')".
    /// </summary>
    public static Func<object, string> FunctionPythonFormatter(Type type)
    {
        return CreateQuantityFormatter(
            type,
            unit => $"float('nan') * Unit('{unit}')",
            unit => $"float('inf') * Unit('{unit}')",
            unit => $"float('-inf') * Unit('{unit}')",
            unit => $"float('inf') * Unit('{unit}')",
            (doubleFormatter, quantity) => FormatHelper.FormatPython(doubleFormatter, CultureInfo.InvariantCulture, UnitProvider.Default, quantity));
    }

    /// <summary>
    /// The returned delegate looks up the display unit by the type passed here, not by the runtime
    /// type of the value. It returns null when a non-finite value has no display unit for that
    /// type.
    /// </summary>
    private static Func<object, string> CreateQuantityFormatter(
        Type type,
        Func<string, string> nanFormatter,
        Func<string, string> positiveInfinityFormatter,
        Func<string, string> negativeInfinityFormatter,
        Func<string, string> infinityFormatter,
        Func<DoubleFormatter, IQuantity, string> valueFormatter)
    {
        return x =>
        {
            var quantity = (IQuantity)x;
            var displayUnitSymbol = string.Empty;
            IQuantity displayUnit;

            if (double.IsNaN(quantity.Value))
            {
                if (UnitProvider.Default.TryGetDisplayUnit(type, out displayUnit, out displayUnitSymbol))
                {
                    return nanFormatter(displayUnitSymbol);
                }
            }
            else if (double.IsPositiveInfinity(quantity.Value))
            {
                string unit;
                if (UnitProvider.Default.TryGetDisplayUnit(type, out displayUnit, out unit))
                {
                    return positiveInfinityFormatter(unit);
                }
            }
            else if (double.IsNegativeInfinity(quantity.Value))
            {
                string unit;
                if (UnitProvider.Default.TryGetDisplayUnit(type, out displayUnit, out unit))
                {
                    return negativeInfinityFormatter(unit);
                }
            }
            else if (double.IsInfinity(quantity.Value))
            {
                string unit;
                if (UnitProvider.Default.TryGetDisplayUnit(type, out displayUnit, out unit))
                {
                    return infinityFormatter(unit);
                }
            }
            else
            {
                // Finite values need no unit lookup; a new DoubleFormatter with fixed bounds and
                // digit count is built on every call.
                var doubleFormatter = new DoubleFormatter(
                    upperBound: 100_000,
                    lowerBound: 0.1,
                    numberOfDigits: 10);

                return valueFormatter(doubleFormatter, quantity);
            }

            return null;
        };
    }

    private static void ConfigureScriptBuilder(this IScriptBuilder scriptBuilder)
    {
        scriptBuilder.RegisterCommonTypes();
        scriptBuilder.RegisterWorkspaceTypes();
        scriptBuilder.RegisterDoubleFormatter();

        // Formatters come from the assembly that defines IQuantity and from the one that defines
        // LengthAngle.
        RegisterTypeFormatterForAssembly<IQuantity>(scriptBuilder, typeof(IQuantity).Assembly);
        RegisterTypeFormatterForAssembly<IQuantity>(scriptBuilder, typeof(LengthAngle).Assembly);
    }

    /// <summary>
    /// Registers a formatter for every concrete quantity type of T that the assembly exports.
    /// </summary>
    private static void RegisterTypeFormatterForAssembly<T>(IScriptBuilder scriptBuilder, System.Reflection.Assembly assembly)
        where T : IQuantity
    {
        foreach (var type in assembly.GetExportedTypes().Where(t => !t.IsAbstract && !t.IsInterface && t.Is<T>()))
        {
            scriptBuilder.RegisterTypeFormatter<T>(type);
        }
    }

    /// <summary>
    /// Repeats the filter check from the assembly scan, so calls from there never throw. A direct
    /// call with a type that fails Is&lt;T&gt; gets an ArgumentException naming type.
    /// </summary>
    private static void RegisterTypeFormatter<T>(this IScriptBuilder scriptBuilder, Type type)
        where T : IQuantity
    {
        if (!type.Is<T>())
            throw new ArgumentException(null, nameof(type));

        scriptBuilder.RegisterFormatter(type);
    }
}
