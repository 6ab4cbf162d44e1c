namespace GALDALOR.Sesam.Commons.PresentationCore.AddIns
{
    /// <summary>
    /// A separater. Used in between MenuItems or ToolBarItems
    /// </summary>
    public class Separator : MenuItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Separator()
        {
        }
    }
}
