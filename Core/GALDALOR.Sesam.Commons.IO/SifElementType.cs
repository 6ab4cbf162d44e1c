namespace GALDALOR.Sesam.Commons.IO;

/// <summary>The kinds of data that a group of cards of an interface file holds (missing own type, written from its callers).</summary>
public enum SifElementType
{
    NODE,
    ELEMENT,
    HYDRO_PRESSURE,
}
