/*
 * Checks two sides of extension loading: composing a CompositionExtensionService finds the
 * ConceptCore, ConceptCore reporting and ReportGenerator extensions, and the folder list of an
 * ExtensionService holds each folder named in the extensions folder preference. The application's
 * constants and preferences are replaced by DispatchProxy subclasses that answer only the few
 * members read and return null for the rest.
 */
using System.Reflection;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator;
using Xunit;

namespace Tests.Geometry;

public class ExtensionCompositionTests
{
    [Fact]
    public void ComposingFindsTheConceptCoreReportingAndReportGeneratorExtensions()
    {
        var constants = DispatchProxy.Create<IApplicationConstants, Constants>();
        // The preferences argument is null and the extension folder list is empty, so no extension
        // folder is given to search.
        var service = new CompositionExtensionService(constants, null) { ExtensionFolders = [] };
        service.AddExportedValue<IScriptBuilder>(new JavaScriptBuilder());
        service.AddExportedValue<IScriptingService>(new ScriptingService(new QuantityProvider()));

        service.Compose();

        // Only the types are compared, and Contains lets further extensions be found beside the
        // three.
        var types = service.Get<IExtension>().Select(e => e.GetType()).ToList();
        Assert.Contains(typeof(ConceptCoreExtension), types);
        Assert.Contains(typeof(ConceptCoreReportingExtension), types);
        Assert.Contains(typeof(ReportGeneratorExtension), types);
    }

    [Fact]
    public void EveryExistingFolderOfTheExtensionsFolderPreferenceIsSearched()
    {
        var first = Directory.CreateTempSubdirectory().FullName;
        var second = Directory.CreateTempSubdirectory().FullName;
        // The proxy is cast back to Preferences to set the value its Invoke returns; the two
        // folders are joined with the platform's path separator.
        var preferences = DispatchProxy.Create<IApplicationPreferences, Preferences>();
        ((Preferences)(object)preferences).ExtensionsFolder = first + Path.PathSeparator + second;

        var folders = new FolderListing(DispatchProxy.Create<IApplicationConstants, Constants>(), preferences).Folders().ToList();

        Assert.Contains(first, folders);
        Assert.Contains(second, folders);
    }

    /// <summary>
    /// Exposes the protected GetFolders of the base class; Compose and Get do nothing, as only the
    /// folder list is read.
    /// </summary>
    private class FolderListing(IApplicationConstants constants, IApplicationPreferences preferences) : ExtensionService(constants, preferences)
    {
        public IEnumerable<string> Folders() => GetFolders();
        public override void Compose() { }
        public override IEnumerable<T> Get<T>() => [];
    }

    /// <summary>Application preferences of a test product: the extensions folder only.</summary>
    public class Preferences : DispatchProxy
    {
        public string ExtensionsFolder { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name == "get_ExtensionsFolder" ? ExtensionsFolder : null;
    }

    /// <summary>Application constants of a test product: folder names only.</summary>
    public class Constants : DispatchProxy
    {
        /// <summary>
        /// For get_CompanyFolderName the answer is "Tests" plus the name after "get_", that is
        /// "TestsCompanyFolderName"; every other member returns null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name is "get_CompanyFolderName" or "get_ProductFolderName" ? "Tests" + targetMethod.Name[4..] : null;
    }
}
