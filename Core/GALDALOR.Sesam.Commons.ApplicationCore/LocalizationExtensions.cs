using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using Trace = System.Diagnostics.Trace;
using System.Linq.Expressions;
using System.Reflection;
using OBBEBEX.Commons.CrashReporting.Wpf;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// <see cref="ILocalizationService"/> extension methods.
/// </summary>
public static class LocalizationExtensions
{
    /// <summary>
    /// Formats the localized string using the specified <paramref name="key" /> and <paramref name="args" />.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>The formatted localized string.</returns>
    public static string FormatLocalizedString(this ILocalizable o, object key, params object[] args)
    {
        // The localized text is used as a composite format string, so braces in it must match the
        // arguments.
        return string.Format(o.GetLocalizedString(key), args);
    }

    /// <summary>
    /// Formats the localized string using the specified <paramref name="key" /> and <paramref name="args" />.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="type">The type.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>The formatted localized string.</returns>
    public static string FormatLocalizedString(this ILocalizable o, Type type, object key, params object[] args)
    {
        return string.Format(o.GetLocalizedString(type, key), args);
    }

    /// <summary>
    /// Formats the localized string using the key of specified <typeparamref name="T" /> and <paramref name="args" />.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>The formatted localized string.</returns>
    /// <exception cref="ArgumentNullException">key</exception>
    public static string FormatLocalizedString<T>(this ILocalizable o, object key, params object[] args)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // The key is converted to a string before lookup, so enum keys resolve by member name.
        return string.Format(o.GetLocalizedString(typeof(T), key.ToString()), args);
    }

    /// <summary>
    /// Gets the localized string.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <returns>The localized string.</returns>
    public static string GetLocalizedString(this ILocalizable o, object key)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        return o.GetLocalizedString(o.GetType(), key.ToString());
    }

    /// <summary>
    /// Gets the localized and formatted string.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="propertyExpression">The property expression, from which the <see cref="PropertyInfo.Name"/> is used.</param>
    /// <returns>The localized string.</returns>
    public static string GetLocalizedString(this ILocalizable o, Expression<Func<string>> propertyExpression)
    {
        var member = propertyExpression.Body as MemberExpression;
        if (member == null)
        {
            throw new ArgumentException("The expression must be a member expression.", nameof(propertyExpression));
        }

        // Kept separate from the expression check; the lookup key is the member name.
        if (member.Member.Name == null)
        {
            throw new ArgumentNullException("key");
        }

        // Without a localization service the member name itself is returned, not the property
        // value.
        if (o?.LocalizationService == null)
        {
            return member.Member.Name;
        }

        if (!o.LocalizationService.TryGetString(member.Member.Name, o.GetType(), out var localized))
        {
            // When no localized entry exists the expression is compiled and invoked to return the
            // property's current value, which costs a compile per call.
            return propertyExpression.Compile()();
        }

        return localized;
    }

    /// <summary>
    /// Creates a localized validation result.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>A <see cref="ValidationResult"/></returns>
    public static ValidationResult CreateLocalizedValidationResult(this ILocalizable o, object key, params object[] args)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        return new ValidationResult(o.FormatLocalizedString(key, args));
    }

    /// <summary>
    /// Creates a localized validation result.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="severity">The severity.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>A <see cref="ValidationResult"/></returns>
    public static ValidationResult CreateLocalizedValidationResult(this ILocalizable o, object key, Severity severity, params object[] args)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        var validationMessage = o.FormatLocalizedString(key, args);
        // Severity is encoded as a prefix before a vertical bar, such as "Warning|Value too
        // large"; readers split on the first bar.
        return new ValidationResult(
            $"{severity}|{validationMessage}");
    }

    /// <summary>
    /// Appends a localized validation result to another <see cref="ValidationResult"/>.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="validationResult">The validation result.</param>
    /// <param name="severity">The severity.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>The parsed appended <see cref="ValidationResult"/></returns>
    public static ValidationResult AppendLocalizedValidationResult(this ILocalizable o, object key, ValidationResult validationResult, Severity? severity = null, params object[] args)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // A missing severity defaults to Information.
        severity ??= Severity.Information;
        var validationMessage = o.FormatLocalizedString(key, args);
        if (validationResult != null)
        {
            // Further messages are appended to the same result, one per line, each with its own
            // severity prefix, and the passed result is changed in place.
            validationResult.ErrorMessage += Environment.NewLine + $"{severity}|{validationMessage}";
        }
        else
        {
            validationResult = new ValidationResult(
                $"{severity}|{validationMessage}");
        }

        return validationResult;
    }

    /// <summary>
    /// Gets the localized string.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <returns>The localized string.</returns>
    public static string GetLocalizedString<T>(this ILocalizable o, object key)
    {
        return o.GetLocalizedString(typeof(T), key);
    }

    /// <summary>
    /// Gets the localized string.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="type">The type.</param>
    /// <param name="key">The key.</param>
    /// <returns>The localized string.</returns>
    public static string GetLocalizedString(this ILocalizable o, Type type, object key)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // A null object or service falls back to the key text, so missing localization shows the
        // key rather than failing.
        return o?.LocalizationService != null ? o.LocalizationService.GetString(key.ToString(), type) : key.ToString();
    }

    /// <summary>
    /// Gets the localized string.
    /// </summary>
    /// <param name="localizationService">The localization service.</param>
    /// <param name="key">The key.</param>
    /// <param name="scope">The scope.</param>
    /// <returns>The localized string.</returns>
    public static string GetString(this ILocalizationService localizationService, object key, Type scope)
    {
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        // Unlike the ILocalizable overloads, this one requires a scope type.
        if (scope == null)
        {
            throw new ArgumentNullException(nameof(scope));
        }

        return localizationService.GetString(key.ToString(), scope);
    }

    /// <summary>
    /// Traces an error message. This will be regarded by the Runtime.ExitCode as a fatal exit.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceError(this ILocalizable o, object key, params object[] args)
    {
        Trace.TraceError(o.FormatLocalizedString(key, args));
    }

    /// <summary>
    /// Traces an information message.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceInfo(this ILocalizable o, object key, params object[] args)
    {
        Trace.TraceInformation(o.FormatLocalizedString(key, args));
    }

    /// <summary>
    /// Writes a line to Trace.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="line">The line.</param>
    public static void TraceLine(this ILocalizable o, string line = "")
    {
        // The localizable object is not used; it only lets the call read like the other trace
        // helpers.
        Trace.WriteLine(line);
    }

    /// <summary>
    /// Traces a localized string.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceLocalizedLine(this ILocalizable o, object key, params object[] args)
    {
        // Keys are scoped by the runtime type of the object, so a subclass looks up under its own
        // type, not the declaring one.
        o.TraceLocalizedLine(o.GetType(), key, args);
    }

    /// <summary>
    /// Traces a localized string.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceLocalizedLine<T>(this ILocalizable o, object key, params object[] args)
    {
        o.TraceLocalizedLine(typeof(T), key, args);
    }

    /// <summary>
    /// Traces a localized string.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="type">The type.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceLocalizedLine(this ILocalizable o, Type type, object key, params object[] args)
    {
        Trace.WriteLine(string.Format(o.GetLocalizedString(type, key), args));
    }

    /// <summary>
    /// Traces a warning message.
    /// </summary>
    /// <param name="o">The localizable object.</param>
    /// <param name="key">The key.</param>
    /// <param name="args">The arguments.</param>
    public static void TraceWarning(this ILocalizable o, object key, params object[] args)
    {
        Trace.TraceWarning(o.FormatLocalizedString(key, args));
    }

    /// <summary>
    /// Traces startup.
    /// </summary>
    /// <param name="localizable">The localizable object.</param>
    public static (Assembly assemblyPath, string sesamBuildDate) TraceStartup(this ILocalizable localizable)
    {
        // Falls back to the assembly of the calling object's type when there is no entry assembly.
        var assemblyPath = Assembly.GetEntryAssembly()
                           ?? Assembly.GetAssembly(localizable.GetType());
        var legalCopyright = assemblyPath.GetLegalCopyright();
        var productName = assemblyPath.GetProductName();
        var sesamVersion = assemblyPath.GetSesamVersionString();
        // The build date is read but only returned, not traced.
        var sesamBuildDate = assemblyPath.GetSesamBuildDate(true);
        localizable.TraceLine(productName + " " + sesamVersion);
        localizable.TraceLine(legalCopyright);
        localizable.TraceLine();
        return (assemblyPath, sesamBuildDate);
    }
}
