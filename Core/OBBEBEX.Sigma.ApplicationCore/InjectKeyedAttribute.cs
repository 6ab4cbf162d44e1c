using System;

namespace OBBEBEX.Sigma.ApplicationCore;

/// <summary>
/// mark property to receive Autofac Injection with given key
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class InjectKeyedAttribute : Attribute
{
    public string Key { get; }

    public InjectKeyedAttribute(string key)
    {
        Key = key;
    }
}
