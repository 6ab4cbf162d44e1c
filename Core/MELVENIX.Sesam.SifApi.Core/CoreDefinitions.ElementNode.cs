namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    /// <summary>Corner or mid node of an element that a stress line starts or ends at, numbered from 0 as Gelmnt1.GetLocalNodeIndex counts them; One..Three are the triangle's names for Node1..Node3.</summary>
    public enum ElementNode
    {
        Node1 = 0,
        Node2 = 1,
        Node3 = 2,
        Node4 = 3,
        Node5 = 4,
        Node6 = 5,
        Node7 = 6,
        Node8 = 7,
        MidpointNode = 8,
        One = Node1,
        Two = Node2,
        Three = Node3,
    }
}
