namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Base class for element mass matrices.
    /// </summary>
    public abstract class ElementMassMatrix
    {
        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Scale(double lengthScaleFactor, double densityScaleFactor)
        {

        }
    }
}
