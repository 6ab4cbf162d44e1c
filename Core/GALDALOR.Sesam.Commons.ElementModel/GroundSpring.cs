namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// A spring to ground (GSPR element, GELMNT1 type 18) at the node it refers to.
    /// </summary>
    public class GroundSpring : Element
    {
    }
}
