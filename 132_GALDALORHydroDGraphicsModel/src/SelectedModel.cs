/*
 * Pairs a graphics Model with a superelement number and an assembly index.
 */
using System.Runtime.CompilerServices;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    public record SelectedModel(Model Model, int SuperElementNumber = 0, int AssemblyIndex = 0);
}
