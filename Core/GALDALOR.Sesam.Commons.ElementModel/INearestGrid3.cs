/*
 * Nearest-element index. Elements report a distance to a point and their bounding box, and
 * SetElements loads them with a bounds hint before QueryNearest answers a point.
 */
using System.Collections.Generic;
using OBBEBEX.One.Geometry;

// ReSharper disable once CheckNamespace
namespace GALDALOR.Sesam.Commons.ElementModel
{ 
    public interface INearestGrid3Element
    {
        double GetDistance(Point3D point);
        Rect3D GetLimit();
    }

    public interface INearestGrid3
    {
        void SetElements(IEnumerable<INearestGrid3Element> elementsToIndex, Rect3D boundsHint);
        IEnumerable<INearestGrid3Element> QueryNearest(Point3D queryPoint);
    }
}
