/*
 * Carries one Table in a message object; only the constructor sets it.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

public class RefreshTableViewMessage
{
    public RefreshTableViewMessage(Table table)
    {
        Table = table;
    }

    public Table Table { get; private set; }
}
