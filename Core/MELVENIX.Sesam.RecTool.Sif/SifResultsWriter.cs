using MELVENIX.Sesam.SifApi.DataTypes;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using System.Threading.Channels;

namespace MELVENIX.Sesam.RecTool.Sif
{

    /// <summary>
    /// Queues nodal displacement records on a bounded channel, and one background task writes them
    /// to the SIF writer. Callers must use WriteSifFile or Dispose so that every queued record is
    /// written.
    /// </summary>
    public class SifResultsWriter : IDisposable
    {
        
        private ISifDataWriter writer;
        /// <summary>
        /// One lock guards initialization, result case headers and channel completion, so header
        /// writes never run while the channel is being drained.
        /// </summary>
        private readonly object syncronizationObject = new();
        private const int defaultChannelCapacity = 100000;

        private readonly Channel<double[]> channel;
        private readonly Task writerTask;
        private Exception? backgroundException;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private bool initialized;
        private bool completed;

        

        /// <summary>
        /// May asynchonously handle multithreaded ouput, but single threaded input only
        /// </summary>
        /// <param name="channelCapacity">channel capacity - default is 100000; a smaller value such as 10000 uses less memory</param>
        public SifResultsWriter(string resultsFileName, bool createDirectory = true, int channelCapacity = 100000)
        {
            // An existing result file is kept as ".bak" (overwriting any older backup) and then
            // removed, so the new writer starts empty.
            if (File.Exists(resultsFileName))
            {
                File.Copy(resultsFileName, resultsFileName + ".bak", true);
                File.Delete(resultsFileName);
            }
            else if (createDirectory)
            {
                resultsFileName.CreateDirectoryIfDoesNotExist();
            }

            writer = SesamDataFactory.CreateWriter(resultsFileName);

            // With the Wait full mode, producers block when the queue holds channelCapacity
            // records. This bounds memory at the cost of slowing the callers.
            channel = Channel.CreateBounded<double[]>(new BoundedChannelOptions(channelCapacity)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
                SingleWriter = false
            });

            // The consumer starts at construction, so records enqueued before Initialize are
            // written before the result tables exist.
            writerTask = Task.Run(BackgroundWriterAsync);
        }

        public void Initialize(string femFileName, IEnumerable<double> times, int expectedNumberOfNodes, int expectedNumberOfElements)
        {
            lock (syncronizationObject)
            {
                if (initialized)
                {
                    throw new InvalidOperationException("Already initialized");
                }

                // The model is copied and the counts are read from the same file. A mismatch is
                // found only after the copy has been written into this writer.
                SifHelper.InitializeFromFEMFile(writer, femFileName);

                var dim = SifHelper.GetNumberOfElementsAndNodes(femFileName);

                if (expectedNumberOfElements != dim.internalElementNumbers)
                {
                    throw new ArgumentException($"The number of elements on the model file {femFileName} ({dim.internalElementNumbers}) does not match the number of elments in databases ({expectedNumberOfElements}).");
                }

                if (expectedNumberOfNodes != dim.internalNodeNumbers)
                {
                    throw new ArgumentException($"The number of nodes on the model file {femFileName} ({dim.internalNodeNumbers}) does not match the number of nodes in databases ({expectedNumberOfNodes}).");
                }

                int dummyBasicLoadCaseNumber = 1;
                // The times sequence is enumerated here and again below. Both passes must yield
                // the same number of items, or the table sizes and the headers disagree.
                SifHelper.DisplacementResultCases(this.writer, times.Count(), expectedNumberOfNodes, dummyBasicLoadCaseNumber, true, true);

                int resultCaseNumber = 1;
                foreach (var time in times)
                {
                    WriteResultCase(resultCaseNumber, time, dummyBasicLoadCaseNumber);
                    resultCaseNumber++;
                }

                initialized = true;
            }
        }

        /// <summary>
        /// Time steps map to result cases 1..numberOfOutputTimeSteps. displacements must hold at
        /// least that many arrays, each with six values.
        /// </summary>
        public void WriteNodalDisplacement(int numberOfOutputTimeSteps, int internalNodeNumber, IList<double[]> displacements, bool hasLocalCoordinateSystem)
        {
            for (int resultTimeStep = 0; resultTimeStep < numberOfOutputTimeSteps; resultTimeStep++)
            {
                Enqueue(resultTimeStep + 1, internalNodeNumber, displacements[resultTimeStep], hasLocalCoordinateSystem);
            }
        }

        public void WriteNodalDisplacement(Rvnoddis[] displacements)
        {                
            ThrowIfBackgroundFailed();
            foreach (var displacement in displacements)
            {
                double[] data = displacement.GetLfData();
                Enqueue(data);
            }
        }

        /// <summary>
        /// The queue is drained before writing, so every record enqueued so far is on the file.
        /// After this call, further enqueues fail because the channel is complete.
        /// </summary>
        public void WriteSifFile(string filename)
        {
            // Because SIF uses a buffered stream, we need to flush this to disk.
            CompleteChannelAndDrain();
            ThrowIfBackgroundFailed();
            writer.WriteSifFile(filename);
        }

        public void Dispose()
        {
            // Draining comes before disposing the writer, because the background task still writes
            // into it. Cancelling afterwards has no effect on a task that has already finished.
            CompleteChannelAndDrain();
            writer?.Dispose();
            cts.Cancel();
            cts.Dispose();
        }

        private void Enqueue(int resultCaseNumber, int internalNodeNumber, double[] displacements, bool hasLocalCoordinateSystem)
        {
            ThrowIfBackgroundFailed();
            double[] data = new double[]
                {
                    11, // number of parameters in card
                    resultCaseNumber, // result case ID
                    internalNodeNumber, // internal node number from which the result comes
                    6, // ally 6 degrees of freedom (regardless of whether they were fixed or not)
                    hasLocalCoordinateSystem ? 1 : 0, // 1->Yes/True, 0->No/False. Has local coordinate system.
                    displacements[0], // result parameter DX
                    displacements[1], // result parameter DY
                    displacements[2], // result parameter DZ
                    displacements[3], // result parameter RX
                    displacements[4], // result parameter RY
                    displacements[5] // result parameter RZ
                };
            Enqueue(data);
        }

        private void Enqueue(double[] record)
        {           
            // TryWrite succeeds without waiting while there is room. When the channel is full, the
            // blocking call waits for the consumer to make room.
            if (!channel.Writer.TryWrite(record))
            {
                // Sync fallback. Rare
                channel.Writer.WriteAsync(record).AsTask().GetAwaiter().GetResult();
            }
        }

        private void ThrowIfBackgroundFailed()
        {
            // A failure in the background task is only reported on the next call that checks, so
            // records enqueued before then are lost.
            if (backgroundException is not null)
            {
                throw new Exception("Asynchronous SIF writer failed", backgroundException);
            }
        }
        private void CompleteChannelAndDrain()
        {
            lock (syncronizationObject)
            {
                // Makes draining idempotent, so WriteSifFile followed by Dispose does not wait
                // twice.
                if (completed)
                {
                    return;
                }

                channel.Writer.TryComplete();

                try
                {
                    // The background task catches its own exceptions, so this wait normally
                    // returns and the stored failure surfaces through the next check.
                    writerTask.GetAwaiter().GetResult();
                }
                catch
                {
                    ThrowIfBackgroundFailed();
                }

                completed = true;
            }
        }
   
        private void WriteResultCase(int resultCaseNumber, double time, int dummyBasicLoadCaseNumber)
        {
            lock (syncronizationObject)
            {
                // Each result case records its time as the step value, with case number n also
                // used as load step n.
                writer.Write(SifDataTypes.rdresref, [
                    10,                     // number of parameters in card
                    resultCaseNumber,       // Result case ID
                    1,                      // Step type identifier (1->Static Analysis)
                    2,                      // DAF or time (0-> Not defined (both DAMP and TIME are zero), 1-> DAMP, 2-> TIME)
                    0,                      // Damping ratios
                    0,                      // Mode number(0 equals all modes)
                    1,                      // Step identifier (1->Static, 2-> Eigenvalue)
                    2,                      // First step type or time
                    resultCaseNumber,       // moving to the next load step, in this example its the same as the resultCaseNumber (0->N/A, >0-> step load)
                    time                    // Second step type or time second time step
            ]);

                // Every result case points at the single dummy basic load case created by
                // DisplacementResultCases.
                writer.Write(SifDataTypes.rblodcmb, [
                    7,                      // number of parameters in card (which is always 7 for this card type)
                    resultCaseNumber,       // Result case ID
                    0,                      // NOT USED
                    1,                      // identifier type of the basic/modal load case (0 = all load cases; 1 = One basic load case; 2 = One modal load case; 3 = Several basic load cases; 4 = Several modal load cases)
                    dummyBasicLoadCaseNumber,   // number of active/combined basic/modal load cases (could have chosen another load case number from the original file)
                    1,                          // number of consecutive basic/modal load case numbers (only used when the load case(s) identifier is 3 or 4)
                    0
                ]);
            }
        }


        private async Task BackgroundWriterAsync()
        {
            try
            {
                // There is a single reader, so records are written in the order they were
                // dequeued. The loop ends when the channel is completed and empty.
                await foreach (double[] data in channel.Reader.ReadAllAsync(cts.Token))
                {
                    writer.Write(SifDataTypes.rvnoddis, data);                    
                }
            }
            catch (OperationCanceledException)
            {
                // Channel stopped
            }
            catch (Exception ex)
            {
                // The exception is stored instead of rethrown, so producers can detect it without
                // awaiting the task.
                backgroundException = ex;
                channel.Writer.TryComplete(ex);
            }
        }
    }
}
