/*
 * Cell definition that additionally carries a settable object link.
 */
using GALDALOR.Commons.ModelCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class LinkCellDefinition : CellDefinition
{
    public IObjectLink Link { get; set; }
}
