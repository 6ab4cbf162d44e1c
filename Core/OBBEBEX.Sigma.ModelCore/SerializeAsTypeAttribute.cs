// Used by the serializers, the script type names and the capacity model.
namespace OBBEBEX.Sigma.ModelCore
{
    /// <summary>The type whose name a class is serialized and scripted under.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SerializeAsTypeAttribute : Attribute
    {
        public SerializeAsTypeAttribute(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; }
    }
}
