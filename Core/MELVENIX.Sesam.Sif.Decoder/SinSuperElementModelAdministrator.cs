/*
 * Decodes a sin results stream once, during construction, into data group tables grouped by super
 * element reference and then by string key. The header is read first, and a super element
 * reference is collected from each results header. Pointer tables are then built from the same
 * stream. The references and pointer tables go to a data group reader, which fills the shared map.
 * Later lookups by reference only read that map, and the factory just wraps the constructor.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using System.IO;

namespace MELVENIX.Sesam.Sif.Decoder;

    public class SinSuperElementModelAdministrator : ISinSuperElementModelAdministrator
    {
        public List<int> SuperElementReferences { get; private set; }
        public SortedDictionary<int, SortedDictionary<string, IDataGroupTable>> DataGroupTablesForAllSuperElements { get; private set; }

        public SortedDictionary<string, IDataGroupTable> GetDataGroupTablesForASuperElement(int superElementReference)
        {
            // An absent reference yields a new empty dictionary rather than null; it isn't stored,
            // so adding to it leaves this administrator unchanged.
            if (!DataGroupTablesForAllSuperElements.TryGetValue(superElementReference, out var resultsForASuperElement))
                return new SortedDictionary<string, IDataGroupTable>();

            return resultsForASuperElement;
        }

        public SinSuperElementModelAdministrator(Stream sinFileStream, IUserDataTypes userDataTypes)
        {
            CreateDataGroupHeadAddressesForAllSuperElements(sinFileStream, userDataTypes);
        }

        private void CreateDataGroupHeadAddressesForAllSuperElements(Stream sinFileStream, IUserDataTypes userDataTypes)
        {
            var headerReader = HeaderReaderFactory.Create();
            headerReader.DecodeSinHeader(ref sinFileStream);
            // Created before the ResultsFound check, so a stream without results leaves an empty
            // list rather than null.
            SuperElementReferences = new List<int>();

            var pointerTableReader = PointerTableReaderFactory.Create();

            if (headerReader.ResultsFound)
            {
                foreach (var resultsHeader in headerReader.Results)
                {
                    SuperElementReferences.Add(resultsHeader.SuperElementReferenceForThisSuperElement);
                }

                // Must run before the data group reader, which consumes PointerTableArrays built
                // here from the header results and NSPI.
                pointerTableReader.Create(ref sinFileStream, headerReader.Results, headerReader.NSPI, false);
                
                var dataGroupReader = DataGroupReaderFactory.Create();
                DataGroupTablesForAllSuperElements = dataGroupReader
                    .GetListOfUserSpecifiedDataOrAllDataForAllSuperElements(ref sinFileStream, 
                        SuperElementReferences, 
                        pointerTableReader.PointerTableArrays, 
                        userDataTypes,
                        headerReader.NSPI);
            }
            else // no results found
            {
                // An empty map keeps the lookup above from dereferencing null when no results
                // exist.
                DataGroupTablesForAllSuperElements = new SortedDictionary<int, SortedDictionary<string, IDataGroupTable>>();
            }
        }
    }


    public static class SinSuperElementModelAdministratorFactory
    {
        public static ISinSuperElementModelAdministrator Create(Stream sinFileStream, IUserDataTypes userDataTypes)
        {
            return new SinSuperElementModelAdministrator(sinFileStream, userDataTypes);
        }
    }
