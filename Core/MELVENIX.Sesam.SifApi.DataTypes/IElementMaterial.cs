/*
 * Defines a number-and-name view of a material, and an ElementMaterial that serves it from
 * SifMaterial fields.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public interface IElementMaterial
    {
        int MaterialNumber { get; }
        string MaterialName { get; }
    }

    public class ElementMaterial : SifMaterial, IElementMaterial
    {
        public ElementMaterial(string name) : base (name)
        {}

        public int MaterialNumber => Matno;
        /// <summary>
        /// Virtual, so a subclass may report a name other than Name.
        /// </summary>
        public virtual string MaterialName => Name;
    }
}
