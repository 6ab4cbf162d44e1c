/*
 * Contract mapping one string argument to a located resource string.
 */
namespace GALDALOR.Sesam.Commons.IO;

public interface IResourceLocator
{
    string LocateResource(string wri);
}
