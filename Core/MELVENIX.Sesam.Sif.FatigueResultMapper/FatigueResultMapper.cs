/*
 * Loads the fatigue records of one model into memory, answers lookups on them and builds damage
 * trees from them. CreateModel must run first: it opens the reader, reads each record type into
 * its own dictionary keyed by the record's index, and fills the id sets returned by the
 * enumeration methods as it reads. GetListOfFatigueDamage joins those stores: element ids and
 * property ids select the name-text and result-property records, and every result case then adds
 * damage values. All later getters read only the in-memory dictionaries, and Close releases the
 * reader.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Merger;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper
{
    public class FatigueResultMapper : IFatigueResultMapper
    {
        /// <summary>
        /// Picks which id sets a record type feeds; RvNoType feeds none.
        /// </summary>
        private enum ResultType
        {
            RvNoType,
            RvfatdmgType,
            RvfatdamType,
            RvfatprpType,
            RdfatdmgType
        }
        private ISifDataReader _model;
        /// <summary>
        /// Sorted sets drop duplicate ids, so the enumeration methods return each id once, in
        /// ascending order.
        /// </summary>
        private readonly SortedSet<int> _memberIds = [];
        private readonly SortedSet<int> _elementIds = [];
        private readonly SortedSet<int> _elementTypes = [];
        private readonly SortedSet<int> _fatigueCheckTypes = [];
        private readonly SortedSet<int> _fatiguePropertyIds = [];
        private readonly SortedSet<int> _resultCaseIds = [];
        /// <summary>
        /// Each store maps the index that GetSifIndex derives from a record to the parsed record.
        /// </summary>
        private readonly SortedDictionary<ISifIndex, Rdfatdmg> _listOfRdfatdmg = new();
        private readonly SortedDictionary<ISifIndex, Rvfatprp> _listOfRvfatprp = new();
        private readonly SortedDictionary<ISifIndex, Rvfatdam> _listOfRvfatdam = new();
        private readonly SortedDictionary<ISifIndex, Rvfatdmg> _listOfRvfatdmg = new();
        private readonly SortedDictionary<ISifIndex, Rvsncurv> _listOfRvsncurv = new();
        private readonly SortedDictionary<ISifIndex, Tdfatdam> _listOfTdfatdam = new();
        private readonly SortedDictionary<ISifIndex, ISifData> _listOfTdsncurv = new();
        /// <summary>
        /// Throws NullReferenceException when CreateModel has not run, since _model is only set
        /// there.
        /// </summary>
        public void Close() => _model.Close();
        public void CreateModel(string modelFile, string userFolder)
        {
            // This must come before the reads below, which all go through _model. Calling
            // CreateModel again on the same instance reads into the same dictionaries, where Add
            // throws on indexes already stored.
            _model = FatigueHelpers.GetIndexedModel(modelFile, userFolder);
            // a) Get RDFATDMG
            GetUpdateContainer("RDFATDMG", _listOfRdfatdmg);
            // b) Get RVFATPRP
            GetUpdateContainer("RVFATPRP", _listOfRvfatprp);
            // c) Get RVFATDAM
            GetUpdateContainer("RVFATDAM", _listOfRvfatdam);
            // d) Get RVFATDMG
            GetUpdateContainer("RVFATDMG", _listOfRvfatdmg);
            // e) Get RVSNCURV
            GetUpdateContainer("RVSNCURV", _listOfRvsncurv);
            // f) Get TDFATDAM
            GetUpdateTdTextDataContainer("TDFATDAM", _listOfTdfatdam);
            // g) Get TDSNCURV
            GetUpdateTextDataContainer("TDSNCURV", _listOfTdsncurv);
        }
        public SortedDictionary<int, IFatigueDamage> GetListOfFatigueDamage()
        {
            // Results are keyed by element id, so at most one property id may yield a record per
            // element; a second match makes Add throw.
            var results = new SortedDictionary<int, IFatigueDamage>();
            foreach (var id in ElementIdentifiers())
            {
                // The name text is looked up by element id alone, while the result property record
                // needs the pair (property id, element id); for example, element 12 with property
                // 3 reads RDFATDMG (3, 12).
                var tdfatdam = GetFatigueDamageNameDefinitionData(SifIndexFactory.Create(id));
                foreach (var i in FatiguePropertyIds())
                {
                    var rdfatdmg = GetFatigueDamageResultProperty(SifIndexFactory.Create(i,id));
                    // Skipping here leaves elements that lack either record out of the result.
                    if (rdfatdmg == null || tdfatdam == null)
                    {
                        continue;
                    }
                    var fatigueDamage = FatigueDamageFactory.Create(rdfatdmg,tdfatdam);
                    // Result case records are indexed (result case, element). Every case found
                    // appends one damage entry to each matching hot spot, in ascending case order.
                    foreach (var item in ResultCaseIdentifiers())
                    {
                        var rvfatdam = GetElementFatigueDamageResult(SifIndexFactory.Create(item, id));
                        if (rvfatdam != null)
                        {
                            fatigueDamage.SetFatigueDamage(rvfatdam);
                        }
                    }
                    results.Add(id,fatigueDamage);
                }
            }
            return results;        }
        /// <summary>
        /// Takes a three-part index: the first two parts select the RDFATDMG record and the third
        /// selects the position within it. Returns null when either lookup misses.
        /// </summary>
        public IPositionEntry GetFatigueDamageElementResultPosition(ISifIndex sifIndex)
        {          
            if (_listOfRdfatdmg.TryGetValue(SifIndexFactory.Create(sifIndex.FirstIndex,sifIndex.SecndIndex), out var rdfatdmg))
            {
                if(rdfatdmg.ListOfPos.TryGetValue(sifIndex.ThirdIndex, out var position))
                { 
                    return position;
                }
            }
            return null;
        }
        public List<IPositionEntry> GetFatigueDamageElementResultListOfPositions(ISifIndex sifIndex)
        {
            // Here the index is used whole, so it must be the two-part record index; returns null
            // rather than an empty list when no record matches.
            if (_listOfRdfatdmg.TryGetValue(sifIndex, out var rdfatdmg))
            {
                return rdfatdmg.ListOfPos.Values.ToList();
            }
            return null;
        }
        // 2.3 Fatigue Damage Calculation Record (RVFATPRP)
        public List<Rvfatprp> GetElementFatigueDamageProperties() => GetMemberFatigueDamageProperties();
        /// <summary>
        /// Returns all RVFATPRP records in index order; GetElementFatigueDamageProperties returns
        /// the same list.
        /// </summary>
        public List<Rvfatprp> GetMemberFatigueDamageProperties() => GetList(_listOfRvfatprp); 
        public Rvfatprp GetFatigueDamageProperty(ISifIndex sifIndex)=> GetEntity(sifIndex, _listOfRvfatprp);

        // 2.4 Fatigue Damage Result Property Record (RDFATDMG) 
        public List<Rdfatdmg> GetFatigueDamageResultProperties() => GetList(_listOfRdfatdmg);
        /// <summary>
        /// Getters of this shape return null, the default of T, when the index is absent.
        /// </summary>
        public Rdfatdmg GetFatigueDamageResultProperty(ISifIndex sifIndex) => GetEntity(sifIndex, _listOfRdfatdmg);

        // 2.5 Fatigue Damage Result Record (RVFATDAM)
        public List<Rvfatdam> GetElementFatigueDamageResults() => GetList(_listOfRvfatdam);
        public Rvfatdam GetElementFatigueDamageResult(ISifIndex sifIndex) => GetEntity(sifIndex,_listOfRvfatdam);

        // 2.6 Fatigue Damage Result Record Member (RVFATDMG)
        public List<Rvfatdmg> GetMemberFatigueDamageResults() => GetList(_listOfRvfatdmg);
        public Rvfatdmg GetMemberFatigueDamageResult(ISifIndex sifIndex) => GetEntity(sifIndex, _listOfRvfatdmg);

        // 2.7 S-N curve data (RVSNCURV)
        public List<Rvsncurv> GetAllSnCurveDataValues() => GetList(_listOfRvsncurv);
        public Rvsncurv GetSnCurveDataValues(ISifIndex sifIndex) => GetEntity(sifIndex,_listOfRvsncurv);

        // 2.8 . SN curve names and description (TDSNCURV)
        public Tdfatdam GetFatigueDamageNameDefinitionData(ISifIndex sifIndex)
        {
            // Leaves item null when the index is absent, so callers get null.
            _listOfTdfatdam.TryGetValue(sifIndex, out var item);
            return item;
        }
        public List<string> GetAllSnCurveNameDescriptions() => GetAllTextData(_listOfTdsncurv);
        /// <summary>
        /// Returns an empty string, not null, when no TDSNCURV record has this index.
        /// </summary>
        public string GetSnCurveNameDescription(ISifIndex sifIndex) => GetString(sifIndex, _listOfTdsncurv);
        /// <summary>
        /// Each call returns a new list, so callers may change it without touching the stored set.
        /// </summary>
        public List<int> ElementIdentifiers() => _elementIds.ToList();
        public List<int> ElementTypes() => _elementTypes.ToList();
        public List<int> MemberIdentifiers() => _memberIds.ToList();
        public List<int> FatigueCheckTypes() => _fatigueCheckTypes.ToList();
        public List<int> FatiguePropertyIds() => _fatiguePropertyIds.ToList();
        public List<int> ResultCaseIdentifiers() => _resultCaseIds.ToList();

        /// <summary>
        /// Compares the exact type, so a subclass of one of these records falls through to
        /// RvNoType, as RVSNCURV records do.
        /// </summary>
        private ResultType GetResultType<T>() where T : Card
        {
            var resultType = ResultType.RvNoType;
            if (typeof(T) == typeof(Rvfatdmg))
            {
                resultType = ResultType.RvfatdmgType;
            }
            else if (typeof(T) == typeof(Rvfatdam))
            {
                resultType = ResultType.RvfatdamType;
            }
            else if (typeof(T) == typeof(Rvfatprp))
            {
                resultType = ResultType.RvfatprpType;
            }
            else if (typeof(T) == typeof(Rdfatdmg))
            {
                resultType = ResultType.RdfatdmgType;
            }
            return resultType;
        }
        private void GetUpdateContainer<T>(string name, SortedDictionary<ISifIndex, T> sortedList) where T : Card, new()
        {
            var resultType = GetResultType<T>();
            // A count of zero or less skips the read and leaves the dictionary empty.
            var recordCount = _model.GetCount(name);
            if (recordCount > 0)
            {
                bool noMoreData;
                // The no-more-data flag is not consulted; every record returned is stored.
                var records = _model.ReadAll(name, recordCount, out noMoreData);
                foreach (var item in records)
                {
                    T value = new();
                    // Each record parses its own fields from the raw data before its ids are
                    // collected.
                    value.Initialize(item.Data);
                    UpdateIdContainers(value, resultType);
                    // Add throws ArgumentException when two records map to equal indexes; for
                    // example, two records whose index cannot be read both get index -1.
                    sortedList.Add(GetSifIndex(item), value);
                }
            }
        }
        /// <summary>
        /// The pattern checks ignore a record whose type does not match its enum case. RDFATDMG and
        /// RVFATDMG feed property and member ids, while RVFATDAM and RVFATPRP feed element ids and
        /// check types. Result case ids come from RVFATDMG and RVFATDAM only.
        /// </summary>
        private void UpdateIdContainers<T>(T entity, ResultType resultType) where T : Card
        {
            switch (resultType)
            {
                case ResultType.RdfatdmgType:
                    if (entity is Rdfatdmg rdfatdmg)
                    {
                        _fatiguePropertyIds.Add(rdfatdmg.FatprpId);
                        _memberIds.Add(rdfatdmg.Imem);
                    }
                    break;
                case ResultType.RvfatdmgType:
                    if (entity is Rvfatdmg rvfatdmg)
                    {
                        _fatiguePropertyIds.Add(rvfatdmg.FatprpId);
                        _memberIds.Add(rvfatdmg.Imem);
                        _resultCaseIds.Add(rvfatdmg.Ires);
                    }                    
                    break;
                case ResultType.RvfatdamType:
                    if (entity is Rvfatdam rvfatdam)
                    {
                        _elementIds.Add(rvfatdam.Iielno);
                        _resultCaseIds.Add(rvfatdam.Ires);
                        _fatigueCheckTypes.Add(rvfatdam.Ifatyp);
                    }
                    break;
                case ResultType.RvfatprpType:
                    if (entity is Rvfatprp rvfatprp)
                    {
                        _elementIds.Add(rvfatprp.Iielno);
                        _elementTypes.Add(rvfatprp.Ieltyp);
                        _fatigueCheckTypes.Add(rvfatprp.Ifatyp);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Keeps the raw cards so that GetString can join their text lines later.
        /// </summary>
        private void GetUpdateTextDataContainer(string name, SortedDictionary<ISifIndex, ISifData> sortedList)
        {
            var recordCount = _model.GetCount(name);
            if (recordCount > 0)
            {
                var records = _model.ReadAll(name, recordCount, out var _);
                foreach (var item in records)
                {
                    sortedList.Add(GetSifIndex(item), item);
                }
            }
        }
        /// <summary>
        /// Unlike GetUpdateContainer, this passes the card's text lines along with its data and
        /// feeds no id set.
        /// </summary>
        private void GetUpdateTdTextDataContainer<T>(string name, SortedDictionary<ISifIndex, T> sortedList) where T : Textref, new()
        {
            var recordCount = _model.GetCount(name);
            if (recordCount > 0)
            {
                var records = _model.ReadAll(name, recordCount, out var _);
                foreach (var item in records)
                {
                    T value = new T();
                    value.Initialize(item.Data, item.TextList);
                    sortedList.Add(GetSifIndex(item), value);
                }
            }
        }
        /// <summary>
        /// Reads the index values of a card and wraps as many of them as its type defines; for
        /// example, a type with two index values gives (indexes[0], indexes[1]). Index values that
        /// cannot be read, or a count outside 1 to 3, give the single index -1.
        /// </summary>
        private static ISifIndex GetSifIndex(ISifData sifCard)
        {
            if (CoreDefinitions.GetIndexInfo(sifCard.Ident, sifCard.Data, out int[] indexes))
            {
                return CoreDefinitions.GetInfoAboutIndexInfo(sifCard.Ident) switch
                {
                    1 => SifIndexFactory.Create(indexes[0]),
                    2 => SifIndexFactory.Create(indexes[0],indexes[1]),
                    3 => SifIndexFactory.Create(indexes[0], indexes[1], indexes[2]),
                    _ => SifIndexFactory.Create(-1),
                };
            }
            return SifIndexFactory.Create(-1);
        }
        private static List<T> GetList<T>(SortedDictionary<ISifIndex, T> sortedList) => sortedList.Values.ToList();
        /// <summary>
        /// GetValueOrDefault gives null for absent reference-type records.
        /// </summary>
        private static T GetEntity<T>(ISifIndex sifIndex, SortedDictionary<ISifIndex, T> sortedList) => sortedList.GetValueOrDefault(sifIndex);
        private static string GetString(ISifIndex sifIndex, SortedDictionary<ISifIndex, ISifData> sortedList)
        {
            if (!sortedList.TryGetValue(sifIndex, out var sifCard))
            {
                return string.Empty;
            }
            return GetString(sifCard);
        }
        /// <summary>
        /// Joins the card's text lines with Environment.NewLine between them and no trailing
        /// separator; for example, lines A, B, C give "A", newline, "B", newline, "C". A null or
        /// empty list gives an empty string, and a single line is returned as it is.
        /// </summary>
        private static string GetString(ISifData sifCard)
        {
            if (sifCard.TextList == null)
            {
                return string.Empty;
            }
            if (sifCard.TextList.Count <= 0)
            {
                return string.Empty;
            }
            if (sifCard.TextList.Count == 1)
            {
                return sifCard.TextList.First();
            }
            var retVal = string.Empty;
            for (int i = 0; i < sifCard.TextList.Count; i++)
            {
                retVal += sifCard.TextList[i];
                if (i >= 0 && i < sifCard.TextList.Count-1)
                {
                    retVal += Environment.NewLine;
                }
            }
            return retVal;
        }
        private static List<string> GetAllTextData(SortedDictionary<ISifIndex, ISifData> sortedList)
        {
            // Empty strings are dropped, so the list can be shorter than the record count and
            // carries no index.
            return sortedList
                .Select(kvp => GetString(kvp.Value)).Where(s => s != string.Empty).ToList();
        }
    }
}
