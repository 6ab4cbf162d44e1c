/*
 * Class attribute whose IsEnabled reads a named environment variable at each access.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore;

[AttributeUsage(AttributeTargets.Class)]
public class HiddenFeatureAttribute : Attribute
{
    public HiddenFeatureAttribute(string environmentVariableName)
    {
        EnvironmentVariableName = environmentVariableName;
    }

    private string EnvironmentVariableName { get; }
    
    public bool IsEnabled
    {
        get
        {
            // Only text that parses as true, in any letter case, enables it; unset or unparsable
            // values give false.
            return bool.TryParse(Environment.GetEnvironmentVariable(EnvironmentVariableName), out var enabled) && enabled;
        }
    }
}
