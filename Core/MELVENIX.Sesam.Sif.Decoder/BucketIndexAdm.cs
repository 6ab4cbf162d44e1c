using MELVENIX.Sesam.SifApi.Core;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Administrator for buckets
    /// </summary>
    public class BucketIndexAdm : IBucketIndexAdministrator, IDisposable
    {
        private bool WriteLogInformation { get; }
        private bool WriteAdditionalLogInformation { get; }
        /// <summary>
        /// Ensures the opening BEG-ToC marker is written only once, before the first AddToLookUp
        /// entry.
        /// </summary>
        private bool BFirstWriter { get; set; }

        /// <summary>
        /// Creates or get the log info writter
        /// </summary>
        private readonly StreamWriter _writer;

        /// <summary>
        /// Local variable used to store all object of the type SifDataTypeDimension.
        /// Internal access only ReadOnly.
        /// </summary>
        private readonly Lazy<SortedDictionary<string, ISifDataTypeDimension>> _listDataTypeDimensions = new();

        /// <summary>
        /// Internal table for table lookup, read only internal acces.
        /// </summary>
        private readonly Lazy<CachedKeyValueSortedDictionary<string, IDataTypeTableLookUp<int>>> _listOfLookUp = new();

        public BucketIndexAdm(string name, string userPath, bool writeLogInformation)
        {
            WriteLogInformation = writeLogInformation;
            WriteAdditionalLogInformation = false;
            BFirstWriter = true;

            // The writer is created only when logging is on; every use of _writer is guarded by
            // WriteLogInformation.
            if (WriteLogInformation)
            {
                if (FileHelper.IsFileNameValid(Path.Combine(userPath, name)))
                {
                    // The log is named after the model name with BucketIndexAdm.Log appended, in
                    // userPath.
                    _writer = new StreamWriter(Path.Combine(userPath, name + "BucketIndexAdm.Log"));
                }
                else
                {
                    throw new Exception("BucketIndexAdm -- Invalid file name = " + name.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Get the Table that contains the links to the various data for the decoder
        /// </summary>
        /// <returns>table</returns>
        public SortedDictionary<string, IDataTypeTableLookUp<int>> TableLookUp =>
            _listOfLookUp.IsValueCreated ? _listOfLookUp.Value : new SortedDictionary<string, IDataTypeTableLookUp<int>>();

        /// <summary>
        /// Dimension administrator for AlphaData, DoubleData and IntegerData
        /// This is to ensure we read max the legal amount of data needed for reading all the data in the strucure.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataTypeDimension"></param>
        public void AddDimension(string name, ISifDataTypeDimension dataTypeDimension)
        {
            // Dictionary Add throws on a duplicate name.
            _listDataTypeDimensions.Value.Add(name, dataTypeDimension);
        }

        /// <summary>
        /// Checks if the sif data with this key has already been created or read.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataTypeDimension"></param>
        /// <returns></returns>
        public bool GetDimension(string name, out ISifDataTypeDimension? dataTypeDimension)
        {
            return _listDataTypeDimensions.Value.TryGetValue(name, out dataTypeDimension);
        }

        public void AddToLookUp(
            string name,
            IDataGroupTable dataGroupTable
        )
        {
            // Mark start of Updater part of log file.
            if (WriteLogInformation && BFirstWriter)
            {
                _writer.WriteLine("BEG-ToC");
                BFirstWriter = false;
            }

            // A max index of 0 or less is passed on as -1, which means that dimension is absent.
            var count = (int)StaticHelper.GetNumberOfWordsToRead(
                dataGroupTable,
                out var maxFirstIndex,
                out var maxSecndIndex,
                out var maxThirdIndex);

            IDataTypeTableLookUp<int> lookup = DataTypeTableLookUpFactory.Create<int>(
                name,
                count,
                maxFirstIndex > 0 ? (int)maxFirstIndex : -1,
                maxSecndIndex > 0 ? (int)maxSecndIndex : -1,
                maxThirdIndex > 0 ? (int)maxThirdIndex : -1
            );

            if (WriteLogInformation)
            {
                // Write Data discovered in scan to the log
                _writer.Write(name + ": ");
                _writer.WriteLine(lookup.ToString());
            }

            // Throws if name is already present, also when CreateBuckets has already added the
            // same type name.
            _listOfLookUp.Value.Add(name, lookup);
        }

        /// <summary>
        /// For adding attributes  - (SUP_LRESes/SUP_IRES - SUP_any is missing)
        /// </summary>
        /// <param name="name">name of attribute</param>
        /// <param name="count">count / order of attribute</param>
        /// <param name="maxFirstIndex">occurrences of attribute</param>
        /// <param name="maxSecndIndex"></param>
        /// <param name="maxThirdIndex"></param>
        public void AddToLookUp(
            string name,
            int count,
            int maxFirstIndex,
            int maxSecndIndex,
            int maxThirdIndex
        )
        {
            _listOfLookUp.Value.Add(name, DataTypeTableLookUpFactory.Create<int>(name, count, maxFirstIndex, maxSecndIndex, maxThirdIndex));
        }

        /// <summary>
        /// After reading the file of sif data fills out the buckets and call other methods to fill the buckets with the bucket and object index. When this
        /// method returns the creation of scratch files are completed. The actual data will be in another scratch file created.
        /// </summary>
        /// <param name="sifFileType"></param>
        /// <param name="modelData"></param>
        public void CreateBuckets(
            SifFileType sifFileType,
            SortedDictionary<string, ISifBucketFileAdministrator> modelData
        )
        {
            if (WriteLogInformation)
            {
                // This marker is written unconditionally, even if AddToLookUp already wrote one.
                _writer.WriteLine("BEG-ToC");
            }

            // This algorithm requires Dimension zero (0) to be last , in case of repeat !
            foreach (var keyDimValue in _listDataTypeDimensions.Value)
            {
                var iSifIndexDataType = keyDimValue.Value.IndexType;
                // Need for repeated index does not hold for Encoder - since it creates data on its own by calling the correct methods
                // to avoid repetition!
                var sifDataType = keyDimValue.Key.Trim().ToUpperInvariant();
                // Alpha data not in Scratch file for SIF/SIU 
                // Text is stored as a reference to index in SUP_ALTX card - the code to read SUP_ALTX is not implemented
                // so we need to skip this operation for gdp getters using either SupLResIres for SIF/SIU or SIE index directory.!!
                switch (iSifIndexDataType)
                {
                    case SifIndexType.IndexForLRes:
                        // Text data types are skipped for every file type except SIE. For those,
                        // no buckets are created here, although a lookup entry is still added
                        // below.
                        if (!(sifFileType != SifFileType.Sie && IsSifTdTextDataType(sifDataType)))
                        {
                            if (modelData.TryGetValue(sifDataType, out var bucketFileAdministrator))
                            {
                                // Get Scratch File for DataType -- any of IntegerData, DoubleData, AlphaData
                                bucketFileAdministrator.CreateBuckets(
                                    keyDimValue.Value.GetListOnIndex
                                );
                            }
                        }

                        break;

                    case SifIndexType.IndexForLResIres:
                        if (modelData.TryGetValue(sifDataType, out var bucketFileAdministrator2))
                        {
                            // Get Scratch File for DataType -- any of IntegerData, DoubleData, AlphaData
                            bucketFileAdministrator2.CreateBuckets(
                                keyDimValue.Value.GetListOnIndex
                            );
                        }

                        break;

                    case SifIndexType.IndexForLresIresIres:
                        if (modelData.TryGetValue(sifDataType, out var bucketFileAdministrator3))
                        {
                            // Get Scratch File for DataType -- any of IntegerData, DoubleData, AlphaData
                            bucketFileAdministrator3.CreateBuckets(
                                keyDimValue.Value.GetListOnIndex
                            );
                        }

                        break;
                    // Data without indices has no buckets but still gets a lookup entry.
                    case SifIndexType.IndexForNoIndexData:
                        // Do nothing
                        break;
                }

                if (WriteLogInformation)
                {
                    // Write Data discovered in scan to the log
                    _writer.Write(sifDataType + ": ");
                    var lookup =
                        DataTypeTableLookUpFactory.Create<int>(sifDataType,
                            keyDimValue.Value.NumberOfIndices, keyDimValue.Value.MaxFirstIndex,
                            keyDimValue.Value.MaxSecndIndex, keyDimValue.Value.MaxThirdIndex,
                            keyDimValue.Value.IndexType, keyDimValue.Value.IndexRepeatCode);
                    // The lookup is built the same way in both branches; only the log output
                    // differs.
                    _listOfLookUp.Value.Add(sifDataType, lookup);
                    _writer.WriteLine(lookup.ToString());

                    if (WriteAdditionalLogInformation)
                    {
                        foreach (var item in keyDimValue.Value.GetListOnIndex)
                        {
                            _writer.WriteLine(item.Key.ToString());
                        }
                    }
                }
                else
                {
                    _listOfLookUp.Value.Add(sifDataType,
                        DataTypeTableLookUpFactory.Create<int>(sifDataType,
                            keyDimValue.Value.NumberOfIndices, keyDimValue.Value.MaxFirstIndex,
                            keyDimValue.Value.MaxSecndIndex, keyDimValue.Value.MaxThirdIndex,
                            keyDimValue.Value.IndexType, keyDimValue.Value.IndexRepeatCode));
                }

                // Cleanup
                keyDimValue.Value.ClearLists();
            }

            // Done, prepare for next round - if we read several model files.
            // or if an object graph on file has multiple SupLResIres (or IRes ref SupLRes but this is not yet implemented - and may never be!
            // Does really not hold a good meaning - IRes is always reference to 0.0.0. !!:-)
            _listDataTypeDimensions.Value.Clear();
            if (WriteLogInformation)
            {
                _writer.WriteLine("END-ToC");
                // The writer stays open for the next round; Dispose closes it.
                _writer.Flush();
            }
        }

        /// <summary>
        /// Checks if the sif data with this key has already been created or read.
        /// </summary>
        /// <param name="cardName"></param>
        /// <param name="tableLookUp"></param>
        /// <returns></returns>
        public bool GetTableLookUp(string cardName, out IDataTypeTableLookUp<int>? tableLookUp)
        {
            // Keys are stored upper case, so the card name is normalised before lookup.
            return _listOfLookUp.Value.TryGetValue(cardName.ToUpperInvariant().Trim(), out tableLookUp);
        }

        public void Dispose()
        {
            _writer?.Dispose();
        }
    }

    /// <summary>
    /// Make sure we can use no volatile values between threads, singletons and other which could cause thread synchronization errors.
    /// Each sif decoder session creates and disposed a new object, providing the life time of the object. This object holds all the
    /// buckets in the system, allowing access to each one, with no dependencies between different sif (different objects) files and
    /// threads.
    /// </summary>
    public static class BucketIndexAdministratorFactory
    {
        /// <summary>
        /// Each call returns an independent administrator, so different decoder sessions share no
        /// state.
        /// </summary>
        public static IBucketIndexAdministrator Create(string name, string userPath, bool writeLogInformation)
        {
            return new BucketIndexAdm(name, userPath, writeLogInformation);
        }
    }
}
