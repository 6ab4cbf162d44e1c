/*
 * Loads a top-level SIF file from a provider, reads its super-element hierarchy, and then loads
 * one file for each distinct super-element type the hierarchy names. Loaded files are kept by type
 * number, so a type that appears twice is opened only once.
 */
using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.IO;

public class SifModel
{
    public SifModel()
    {
        SuperElements = new Dictionary<int, SifFile>();
    }

    public void Load(
        ISuperElementProvider provider,
        EventHandler<SifReader.ReadProgressEventArgs> progressChanged = null,
        EventHandler<ElementLoadingEventArgs> elementLoading = null)
    {
        TopSel = provider.TopLevelSuperElementNumber;

        elementLoading?.Invoke(this, new ElementLoadingEventArgs { SuperElementType = TopSel });

        var sifFile = SifFile.Load(provider.OpenElement(TopSel), progressChanged);
        // SuperElements is not cleared, so a second Load on the same model throws when TopSel is
        // added again.
        SuperElements.Add(TopSel, sifFile);

        Hierarchy = SifHierarchy.Load(sifFile);

        // Without a hierarchy, only the top-level file is loaded.
        if (Hierarchy == null)
            return;

        foreach (var seltyp in Hierarchy.GetUniqueChildSuperElements())
        {
            // A type that is already loaded is skipped, including the top level's own type if the
            // hierarchy names it.
            if (SuperElements.ContainsKey(seltyp))
                continue;
            elementLoading?.Invoke(this, new ElementLoadingEventArgs { SuperElementType = seltyp });
            var element = SifFile.Load(provider.OpenElement(seltyp), progressChanged);
            SuperElements.Add(seltyp, element);
        }
    }

    public SifHierarchy Hierarchy { get; private set; }

    public Dictionary<int, SifFile> SuperElements { get; private set; }

    public SifFile TopLevelSuperElement => SuperElements[TopSel];

    public int TopSel { get; private set; }

    public SifFile GetSuperElement(int seltyp)
    {
        return SuperElements[seltyp];
    }

    public class ElementLoadingEventArgs : EventArgs
    {
        public string Path { get; set; }

        public int SuperElementType { get; set; }
    }
}
