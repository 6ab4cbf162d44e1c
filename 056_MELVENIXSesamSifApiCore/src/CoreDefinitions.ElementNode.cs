namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    /// <summary>Corner or mid node of an element that a stress line starts or ends at; One..Three are the triangle's names for Node1..Node3.</summary>
    public enum ElementNode
    {
        Node1 = 1,
        Node2 = 2,
        Node3 = 3,
        Node4 = 4,
        Node5 = 5,
        Node6 = 6,
        Node7 = 7,
        Node8 = 8,
        MidpointNode = 9,
        One = Node1,
        Two = Node2,
        Three = Node3,
    }
}
