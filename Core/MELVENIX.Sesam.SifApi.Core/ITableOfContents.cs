/*
 * A named table-of-contents entry: a long count, an int assigned count, three index values, all
 * indices as an array, and its index type, repeat code and definition code.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    public interface ITableOfContents<T>
    {
        string Name { get; set; }
        long Count { get; }
        int AssignedCount { get; }
        int FirstIndex { get; }
        int SecndIndex { get; }
        int ThirdIndex { get; }

        int[] AllIndices { get; }
        SifIndexType IndexType { get; }
        SifIndexRepeatCode IndexRepeatCode { get; }
        CoreDefinitions.SinDataIndexType DataTypeDefinitionCode { get; }
    }
}
