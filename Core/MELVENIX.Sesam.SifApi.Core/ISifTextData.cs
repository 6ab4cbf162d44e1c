namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A card as kept by the model administrators, which store text cards apart from the numeric ones.
/// </summary>
public interface ISifTextData
{
}
