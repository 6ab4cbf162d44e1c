/*
 * Declares an empty message class that carries no data of its own.
 */
namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro
{
    public class RequestCloseApplicationMenuMessage
    {
    }
}
