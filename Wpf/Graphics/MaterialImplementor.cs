/*
 * Holds the WPF Material that subclasses build and replace. Transparency is false unless a
 * subclass overrides it, and LightingEnabled is only stored.
 */
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public abstract class MaterialImplementor : Implementor, IMaterialImplementor
    {
        protected MaterialImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public System.Windows.Media.Media3D.Material Material { get; set; }

        public virtual bool IsTransparent() => false;

        public bool LightingEnabled { get; set; }
    }
}
