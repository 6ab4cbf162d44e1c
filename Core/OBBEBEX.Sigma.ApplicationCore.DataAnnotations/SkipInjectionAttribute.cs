using System;

namespace OBBEBEX.Sigma.ApplicationCore.DataAnnotations
{
    /// <summary>
    ///     Used as a marker for skipping injection when resolving a service through the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SkipInjectionAttribute : Attribute
    {
    } 
}
