/*
 * Disposable source of a SectionModel, read through ReadSectionModel.
 */
using System;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.IO;

// ReSharper disable once CheckNamespace
namespace GALDALOR.Sesam.Commons.ElementModel
{
    public interface ISectionModelReader : IDisposable
    {
        SectionModel ReadSectionModel();
    }
}
