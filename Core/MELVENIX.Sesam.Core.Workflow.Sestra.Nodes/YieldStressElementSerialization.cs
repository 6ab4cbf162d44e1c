/*
 * Stores each element's yield stress time series in its own binary file and later reads all the
 * files back in step, returning one record per element on each call. SerializeTimeSeries writes an
 * element's records, then reopens the file and keeps a reader for it keyed by element number.
 * DeserializeNextTimeStep reads the next record from every reader in ascending element number. It
 * then recomputes the criteria results with that element's YieldChecker. Dispose closes the
 * readers and streams and removes the folder, so it must come after reading ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.YieldCheck.Plates;
using MELVENIX.Sesam.RecTool;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// This class is intended for serializing and deserializing yield check results, that comes in a particular order from the yield check analysis: Time first
    /// and once we are done with a particular result case, we move on to the next. We start writing the results directly
    /// to file, and at the end we can deserialize it, one result case at a time.
    /// </summary>
    public class YieldStressElementSerialization : IDisposable
    {
        private ConcurrentQueue<FileStream> streams = new ConcurrentQueue<FileStream>();
        private ConcurrentDictionary<int, BinaryReader> readerOnElementNumber = new ConcurrentDictionary<int, BinaryReader>();
        private string directory;

        private object lockObject = new object();
        public YieldStressElementSerialization(string workingDirectory)
        {
            // A new GUID subfolder per instance keeps the files of separate instances apart; the
            // folder is created on the first write.
            directory = Path.Combine(workingDirectory, Guid.NewGuid().ToString());
        }

        public void SerializeTimeSeries(int elementNumber, List<YieldStressElementResult> results)
        {
            string thePath = Path.Combine(directory, elementNumber.ToString() + ".srs");
            string? folder = System.IO.Path.GetDirectoryName(thePath);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // FileMode.Create replaces any earlier file for the same element. Each record holds:
            // int result case id, double time, int element number, stress type name, double usage
            // factor scaling, double GammaM, run id string, int stress count, then that many
            // doubles. Criteria results are not stored.
            using (FileStream fileStream = new FileStream(thePath, FileMode.Create, FileAccess.Write, FileShare.None))
            using (BinaryWriter writer = new BinaryWriter(fileStream))
            {
                foreach (var result in results)
                {
                    writer.Write(result.ResultCaseId);
                    writer.Write(result.TimeInstant);
                    writer.Write(result.ElementNumber);
                    writer.Write(result.StressType.ToString());
                    writer.Write(result.UsageFactorScaling);
                    writer.Write(result.GammaM);
                    writer.Write(result.RunId);
                    writer.Write(result.TheRelevantStress.Count);
                    foreach(var stress in result.TheRelevantStress)
                        writer.Write(stress);
                }
            }
            if (File.Exists(thePath))
            {
                var stream = new FileStream(thePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                streams.Enqueue(stream);
                // A second call for the same element number throws here, after its file has
                // already been rewritten and a stream queued.
                if (!readerOnElementNumber.TryAdd(elementNumber, new BinaryReader(stream)))
                {
                    throw new InvalidOperationException("Could not add reader to dictionary");
                }
            }
        }

        public bool DeserializeNextTimeStep(out IEnumerable<YieldStressElementResult>? results, IDictionary<int, YieldChecker> yieldCheckers)
        {
            lock (lockObject)
            {
                if (!streams.Any())
                {
                    results = null;
                    return false;
                }
                // Take out the first time step (i.e. all result cases for each element)
                if (streams.First().Position >= streams.First().Length)
                {
                    results = null;
                    return false;
                }

                // Sorting by element number makes the returned list ascending by element, whatever
                // order the files were written in.
                var readers = readerOnElementNumber.ToImmutableSortedDictionary();
                results = new List<YieldStressElementResult>();
                foreach (var dataOnElement in readers)
                {
                    var resultItem = new YieldStressElementResult
                    {
                        ResultCaseId = dataOnElement.Value.ReadInt32(),
                        TimeInstant = dataOnElement.Value.ReadDouble(),
                        ElementNumber = dataOnElement.Value.ReadInt32(),
                        StressType = Enum.Parse<YieldStressType>(dataOnElement.Value.ReadString()),
                        UsageFactorScaling = dataOnElement.Value.ReadDouble(),
                        GammaM = dataOnElement.Value.ReadDouble(),
                        RunId = dataOnElement.Value.ReadString(),
                        TheRelevantStress = new List<double>(),
                        CriteriaResults = null
                    };
                    var count = dataOnElement.Value.ReadInt32();
                    for (int index = 0; index < count; index++)
                    {
                        resultItem.TheRelevantStress.Add(dataOnElement.Value.ReadDouble());
                    }
                    // yieldCheckers must hold an entry for every serialized element number; a
                    // missing one makes the indexer throw.
                    resultItem.CriteriaResults = yieldCheckers[dataOnElement.Key].Check(resultItem.TheRelevantStress); //Updates output of resultItem...
                    (results as List<YieldStressElementResult>)?.Add(resultItem);
                }
            }

            return true;
        }

        public void Dispose()
        {
            // The readers and the queued streams wrap the same FileStream objects, so those
            // streams are closed more than once; FileStream allows repeated closing.
            foreach (var reader in readerOnElementNumber)
            {
                reader.Value?.Close();
                reader.Value?.Dispose();
            }
            readerOnElementNumber.Clear();
            foreach(var stream in streams)
            {
                stream?.Close();
                stream?.Dispose();
            }

            streams = new ConcurrentQueue<FileStream>();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            directory.DeleteFolder();
        }
    }
}
