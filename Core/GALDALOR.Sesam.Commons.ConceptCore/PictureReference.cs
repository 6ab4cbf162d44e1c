/*
 * Provides a reference to a Picture that can only sit in a Section. It lists the referenced
 * picture as its dependency and offers an export action that forwards to that picture.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
namespace GALDALOR.Sesam.Commons.ConceptCore;

[RequiredParent(typeof(Section))]
public class PictureReference : ReferentialConcept<Picture>
{
    private enum LocalizationKeys
    {
        ExportPicture
    }

    static PictureReference()
    {
        // The action is registered with CanExportPicture as its enabling check.
        ConceptAction.Register<PictureReference>(LocalizationKeys.ExportPicture, x => x.ExportPicture(), x => x.CanExportPicture());
    }

    public PictureReference()
    {
    }

    public PictureReference(CompositeConcept parent, string name) : base(parent, name)
    {
    }

    protected override IEnumerable<object> GetDependencies()
    {
        yield return Reference.Value;
    }

    private void ExportPicture()
    {
        Reference.Value.ExportPicture();
    }

    private bool CanExportPicture()
    {
        // An unresolved reference disables the action before Value is read. Otherwise the
        // picture's own rule decides.
        if (!Reference.HasValue)
        {
            return false;
        }

        return Reference.Value.CanExportPicture();
    }

    
}
