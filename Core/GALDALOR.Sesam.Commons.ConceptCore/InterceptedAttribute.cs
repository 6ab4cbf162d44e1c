using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Used by source generator to mark overridden (intercepted) virtual methods. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class InterceptedAttribute : Attribute { }
}
