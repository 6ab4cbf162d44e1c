namespace GALDALOR.Sesam.Commons.IO;

/// <summary>The kinds of data that a group of cards of an interface file holds.</summary>
public enum SifElementType
{
    NODE,
    ELEMENT,
    HYDRO_PRESSURE,
}
