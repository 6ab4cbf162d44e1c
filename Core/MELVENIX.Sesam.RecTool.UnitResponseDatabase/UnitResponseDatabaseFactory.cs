/*
 * Builds unit response databases from a file path. The extension picks the data source type, with
 * SIN checked before MMF. The source's storage order then picks the class: result-case-major data
 * is read on demand and node/element-major data is cached in memory. Each Create method disposes
 * the data source and rethrows if construction fails. On success the source stays open for the
 * returned object.
 */
using System;
using System.IO;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;

namespace MELVENIX.Sesam.RecTool.UnitResponseDatabase
{
    public static class UnitResponseDatabaseFactory
    {
        public static IUnitResponseDatabaseComplex CreateComplex(string fileName, bool cacheDataForAllWaveDirections)
        {
            var dataSource = GetDataSource(fileName);
            try
            {
                // An unsupported storage order throws inside this try, so the data source is still
                // disposed.
                return GetReadOnDemandFromSource(dataSource)
                    ? new SifUnitResponseReaderComplex(dataSource, cacheDataForAllWaveDirections)
                    : new SifUnitResponseDatabaseComplex(dataSource, cacheDataForAllWaveDirections);
            }
            catch
            {
                (dataSource as IDisposable)?.Dispose();
                throw;
            }
        }
        public static IUnitResponseDatabase CreateReal(string fileName)
        {
            var dataSource = GetDataSource(fileName);
            try
            {
                return GetReadOnDemandFromSource(dataSource)
                    ? new SifUnitResponseReaderReal(dataSource)
                    : new SifUnitResponseDatabaseReal(dataSource);
            }
            catch
            {
                (dataSource as IDisposable)?.Dispose();
                throw;
            }
        }
        public static IStaticDatabase CreateStatic(string fileName)
        {

            var dataSource = GetDataSource(fileName);
            try
            {
                // The static database is built the same way whatever the storage order.
                return new SifStaticDatabase(dataSource);
            }
            catch
            {
                (dataSource as IDisposable)?.Dispose();
                throw;
            }
        }
        private static IDataSource GetDataSource(string path)
        {
            // The extension includes the dot and is lower-cased for the checks, while the error
            // message shows it as written.
            var ext = Path.GetExtension(path).ToLower();
            if (DataSourceSIN.IsSupportedFileExtension(ext))
            {
                return new DataSourceSIN(path);
            }
            if (DataSourceMMF.IsSupportedFileExtension(ext))
            {
                return new DataSourceMMF(path);
            }
            throw new ArgumentException("Unsupported database file extension: " + Path.GetExtension(path));
        }

        private static bool GetReadOnDemandFromSource(IDataSource dataSource)
        {
            // The switch gives true to read on demand and false to cache in memory.
            return dataSource.StorageOrder switch
            {
                PrecomputeDataStorageOrder.NodeOrElementMajor => false,// cache unit response in memory
                PrecomputeDataStorageOrder.ResultCaseMajor => true,// read on demand
                _ => throw new ArgumentException($"Unsupported storage order: {dataSource.StorageOrder}"),
            };
        }
    }
}
