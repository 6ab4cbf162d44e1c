/*
 * Two section kinds: General valued 1 and Volume valued 2.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro;

public enum SectionType
{
    General = 1,

    Volume = 2,
}
