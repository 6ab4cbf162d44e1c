/*
 * Runs Python through PythonScriptingService with bound variables and unit quantities, and checks
 * the rewrite of .NET enum members named None.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using OBBEBEX.Sigma.ApplicationCore;
using QuantityTypes;
using Xunit;

namespace Tests.Geometry;

public class PythonScriptingServiceTests
{
    [Fact]
    public void ScriptRunsOnTheSystemPythonWithUnitsAndBoundVariablesAndKeepsClrAndAddedTypesAfterUnbinding()
    {
        using var python = new PythonScriptingService(new QuantityProvider(), new PreferencesService(), new SessionInfo());

        python.BindVariable("count", 3);
        // 3 × 1 m + 20 mm gives 3.02 m, read back below as a Length of value 3.02.
        python.Execute("length = count * Unit('m') + 20 * Unit('mm')");

        Assert.Equal(3.02, ((Length)python.GetValue("length")).Value, 12);

        // One service a process: the engine it shuts down on Dispose does not start again.
        python.AddGlobalType(typeof(Length));
        python.UnbindAllVariables();
        // count is no longer bound here, yet the clr module and the added Length type still
        // resolve.
        python.Execute("clr.AddReference('System'); length = Length(2.0)");
        Assert.Equal(2.0, ((Length)python.GetValue("length")).Value);
    }

    [Fact]
    public void EnumNoneIsReachedThroughItsWholePathAndStringsAreLeftAlone()
    {
        // None is a Python keyword, so A.B.PSPM.None becomes a getattr call on the whole path,
        // while the text inside the quoted string stays as it is.
        Assert.Equal("x = getattr(A.B.PSPM, \"None\"); print('a X.None')", "x = A.B.PSPM.None; print('a X.None')".ReplaceDotNetEnumNone());
    }
}
