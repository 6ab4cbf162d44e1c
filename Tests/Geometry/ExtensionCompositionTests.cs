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
        var service = new CompositionExtensionService(constants, null) { ExtensionFolders = [] };
        service.AddExportedValue<IScriptBuilder>(new JavaScriptBuilder());
        service.AddExportedValue<IScriptingService>(new ScriptingService(new QuantityProvider()));

        service.Compose();

        var types = service.Get<IExtension>().Select(e => e.GetType()).ToList();
        Assert.Contains(typeof(ConceptCoreExtension), types);
        Assert.Contains(typeof(ConceptCoreReportingExtension), types);
        Assert.Contains(typeof(ReportGeneratorExtension), types);
    }

    /// <summary>Application constants of a test product: folder names only.</summary>
    public class Constants : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name is "get_CompanyFolderName" or "get_ProductFolderName" ? "Tests" + targetMethod.Name[4..] : null;
    }
}
