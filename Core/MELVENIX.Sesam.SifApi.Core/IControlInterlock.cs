/*
 * An interlock switch: clearing returns nothing, while setting returns a bool.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface IControlInterlock
{
    void SetInterlockFalse();
    bool SetInterlockTrue();
}
