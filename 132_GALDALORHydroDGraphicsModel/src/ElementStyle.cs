/*
 * Base style for elements with two mutually exclusive color schemes: a continuous one (double
 * value, RangeColorMap) and an indexed one (int value, IndexedColorMap), plus an independent label
 * function and label style. The setters keep at most one of the two color functions and at most
 * one of the two maps non-null, though a function and a map of different kinds can coexist.
 */
using System.Collections.Generic;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel;

public abstract class ElementStyle
{
    public delegate Color? ElementColorFunc(ElementIdentifier element, double value, ICollection<ElementIntegrationPoint> integrationPointValues);
    public delegate Color? ElementIndexedColorFunc(ElementIdentifier element, int value, ICollection<ElementIntegrationPoint> integrationPointValues);
    public delegate string ElementLabelFunc(ElementIdentifier element, int nodeIndex);

    private ElementColorFunc elementColorFunc;
    private RangeColorMap colorMap;

    private ElementIndexedColorFunc elementIndexedColorFunc;
    private IndexedColorMap indexedColorMap;

    private ElementLabelFunc elementLabelFunc;
    private LabelStyle labelStyle;

    /// <summary>
    /// Assigning here, even null, clears IndexedColorFunction: setting IndexedColorFunction = g and
    /// then ColorFunction = f leaves only f.
    /// </summary>
    public ElementColorFunc ColorFunction
    {
        get => this.elementColorFunc;
        set
        {
            this.elementColorFunc = value;
            this.elementIndexedColorFunc = null!;
        }
    }

    /// <summary>
    /// Assigning a range map clears any indexed map, in the same way as the function setters.
    /// </summary>
    public RangeColorMap ColorMap
    {
        get => this.colorMap;
        set
        {
            this.colorMap = value;
            this.indexedColorMap = null!;
        }
    }

    public ElementIndexedColorFunc IndexedColorFunction
    {
        get => this.elementIndexedColorFunc;
        set
        {
            this.elementIndexedColorFunc = value;
            this.elementColorFunc = null!;
        }
    }

    public IndexedColorMap IndexedColorMap
    {
        get => this.indexedColorMap;
        set
        {
            this.indexedColorMap = value;
            this.colorMap = null!;
        }
    }

    /// <summary>
    /// Labels are set independently and no color setter clears them.
    /// </summary>
    public ElementLabelFunc LabelFunction { get => this.elementLabelFunc; set => this.elementLabelFunc = value; }

    public LabelStyle LabelStyle { get => this.labelStyle; set => this.labelStyle = value; }
}
