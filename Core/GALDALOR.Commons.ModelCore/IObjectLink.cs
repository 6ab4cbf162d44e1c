/*
 * Pairs display text with a delegate that fetches the linked object.
 */
namespace GALDALOR.Commons.ModelCore
{
    using System;

    public interface IObjectLink
    {
        string Text { get; }
        Func<object> GetObject { get; }
    }
}
