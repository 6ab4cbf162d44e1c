/*
 * Whether a picture comes from a view setting or the user.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public enum PictureSource
{
    FromViewSetting,
    UserSpecified
}
