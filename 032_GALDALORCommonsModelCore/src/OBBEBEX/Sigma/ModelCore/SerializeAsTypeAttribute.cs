// Missing own class of this namespace, written from its callers (the serializers, the script type
// names, 014's capacity model).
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
