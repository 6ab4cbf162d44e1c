/*
 * Compares two cards of one type by calling the first card's own CompareToByValue with the second.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

public class ByValueCardComparer<T> : ICardComparer<T> where T : Card, IByValueComparable<T>, new()
{
    public virtual bool Compare(T toCompare, T compareWith)
    {
        return toCompare.CompareToByValue(compareWith);
    }
}
