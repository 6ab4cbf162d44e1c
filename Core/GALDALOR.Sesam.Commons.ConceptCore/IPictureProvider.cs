using System;
using System.IO;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Interface for objects that can export themselves as a picture.
/// </summary>
public interface IPictureProvider : IReferencable<Guid>
{
    /// <summary>
    /// Writes this object as a picture to the stream.
    /// </summary>
    void Export(Stream stream, int width, int height, int resolution);
}
