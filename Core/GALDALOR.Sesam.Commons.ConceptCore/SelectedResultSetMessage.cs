/*
 * Selection entry holding a name and an object; GetConcepts skips it.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class SelectedResultSetMessage : SelectedItem
{
    public string Name { get; set; }
    public object Object { get; set; }
}
