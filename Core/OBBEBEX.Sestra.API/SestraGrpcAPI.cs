/*
 * Runs an external engine executable as a child process and consumes its results over a local gRPC
 * server-streaming call. RunSestraAsync picks a free loopback port and starts the engine with that
 * listen address. It waits for a READY line on the engine's stdout, then opens a channel, issues
 * one Run request and passes each streamed event to the caller's listener and info objects through
 * DispatchEvent. A background producer task reads the stream into an in-memory channel while the
 * calling flow dispatches from it. Process, channel and pipe-drain tasks live in fields and are
 * released by StopEngineProcess, both after a successful startup and on Dispose.
 */
using Grpc.Net.Client;
using System;
using System.Buffers;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Channels;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sestra.Grpc;

namespace OBBEBEX.Sestra.API
{
    public class SestraGrpcAPI : IDisposable
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint SetThreadExecutionState(uint esFlags);
        /// <summary>
        /// Used together, these flags keep the system awake until a later call with ES_CONTINUOUS
        /// alone clears the requirement.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000u;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001u;
        private const int DefaultBatchSize = 50_000;
        private readonly string _engineExePath;
        private readonly string _extraArguments;
        private readonly string _processWorkingDirectory;

        private Process? _engineProcess;
        /// <summary>
        /// Set only once Start has succeeded, so StopEngineProcess waits on or kills a process only
        /// when one was really launched.
        /// </summary>
        private bool _engineStarted;
        private GrpcChannel? _channel;
        private Task? _stdoutDrainTask;
        private Task? _stderrDrainTask;

        /// <summary>
        /// Covers the port search, the engine launch and the wait for its READY line.
        /// </summary>
        public TimeSpan ProcessStartElapsed { get; private set; }
        /// <summary>
        /// Measured from channel creation until the first event is dispatched, so it also includes
        /// the engine's time to produce that first event.
        /// </summary>
        public TimeSpan ChannelSetupElapsed { get; private set; }
        /// <summary>
        /// Total time the producer spends awaiting the next stream message, summed over all reads,
        /// including time the engine is still computing.
        /// </summary>
        public TimeSpan StreamReadElapsed   { get; private set; }
        /// <summary>
        /// Total time spent inside DispatchEvent, that is, in the listener and info callbacks.
        /// </summary>
        public TimeSpan DispatchElapsed     { get; private set; }
        /// <summary>
        /// Recorded by StopEngineProcess only if the engine had already exited; otherwise it keeps
        /// its earlier value.
        /// </summary>
        public TimeSpan EngineCpuTime       { get; private set; }

        public SestraGrpcAPI(string engineExePath, string extraArguments = "", string processWorkingDirectory = "")
        {
            // Resolved to an absolute path once, so the existence check, the launch and
            // DOTNET_ROOT all use the same location.
            _engineExePath = Path.GetFullPath(engineExePath);
            _extraArguments = extraArguments;
            _processWorkingDirectory = processWorkingDirectory;
        }

        /// <summary>
        /// Blocking wrapper; GetResult rethrows the async method's exception directly rather than
        /// wrapped in an AggregateException.
        /// </summary>
        public void RunSestra(string sestraInputFileName, string femFileName, string loadFileName,
            ISestraSummaryResultListenerN summaryResultsListener, ISestraInfoN infoHandle)
        {
            RunSestraAsync(sestraInputFileName, femFileName, loadFileName, summaryResultsListener, infoHandle)
                .GetAwaiter().GetResult();
        }

        public async Task RunSestraAsync(string sestraInputFileName, string femFileName, string loadFileName,
            ISestraSummaryResultListenerN summaryResultsListener, ISestraInfoN infoHandle)
        {
            // Both callbacks are checked before anything is started, so a null argument never
            // leaves an engine process behind.
            if (infoHandle == null)
                throw new Exception("The ISestraInfo object cannot be null.");
            if (summaryResultsListener == null)
                throw new Exception("The ISestraSummaryResultListener object cannot be null.");

            // Prevent Windows from sleeping during the computation, which pauses the engine
            // process and stalls the gRPC stream. Equivalent to caffeinate -i on macOS.
            if (OperatingSystem.IsWindows()) SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
            try
            {
                var sw = Stopwatch.StartNew();
                // The same address string is put on the engine's command line and used for the
                // client's http URL, so both sides agree on the port.
                string address = $"localhost:{FindAvailablePort()}";
                StartEngineProcess(listenAddress: address);
                sw.Stop();
                ProcessStartElapsed = sw.Elapsed;

                // Reached only after StartEngineProcess returned, so the engine is running and
                // must be stopped whatever happens below.
                try
                {
                    var clientSw = Stopwatch.StartNew();

                    // Raise the HTTP/2 per-stream receive window from the 64 KB default to 16 MB.
                    // Without this, a large SIF stream stalls the producer waiting for
                    // flow-control credits as the engine ramps up.
                    var handler = new System.Net.Http.SocketsHttpHandler
                    {
                        InitialHttp2StreamWindowSize = 16 * 1024 * 1024,   // 16 MB per stream
                        KeepAlivePingDelay           = TimeSpan.FromSeconds(15),
                        KeepAlivePingTimeout         = TimeSpan.FromSeconds(5),
                        KeepAlivePingPolicy          = System.Net.Http.HttpKeepAlivePingPolicy.Always,
                    };

                    // The keep-alive settings above ping every 15 s and fail the connection if no
                    // reply arrives within 5 s, even with no data in flight; the 64 MB
                    // MaxReceiveMessageSize lets single large event messages through.
                    _channel = GrpcChannel.ForAddress(
                        $"http://{address}",
                        new GrpcChannelOptions
                        {
                            HttpHandler = handler,
                            MaxReceiveMessageSize = 64 * 1024 * 1024,
                        });

                    var grpcClient = new SestraEngine.SestraEngineClient(_channel);
                    // One server-streaming call carries the whole run; every engine event arrives
                    // on its response stream.
                    var call = grpcClient.Run(new RunRequest
                    {
                        SestraInputFile = sestraInputFileName,
                        FemFile = femFileName,
                        LoadFile = loadFileName,
                    });

                    // Cancelled only after the engine process exits; its token stops the
                    // producer's reads, and the catch clauses below test IsCancellationRequested
                    // to tell an engine exit from other failures.
                    var streamCts = new CancellationTokenSource();

                    try
                    {
                        _engineProcess.EnableRaisingEvents = true;
                        // The 10 s delay lets the producer still read events the engine wrote
                        // before exiting; reads are cancelled only if the stream stays open past
                        // that. ObjectDisposedException is ignored because the process may exit
                        // after the finally below has disposed streamCts.
                        _engineProcess.Exited += (_, __) =>
                        {
                            try { streamCts.CancelAfter(TimeSpan.FromSeconds(10)); }
                            catch (ObjectDisposedException) { }
                        };
                        // Checked after subscribing, to cover an engine that had already exited
                        // before the handler was attached.
                        if (_engineProcess.HasExited)
                            streamCts.CancelAfter(TimeSpan.FromSeconds(10));

                        bool awaitingFirstEvent = true;

                        // Decouple physical gRPC reads from logical event dispatch.
                        //
                        // A dedicated background task drains the gRPC response stream as fast as
                        // the engine produces batches and enqueues each event into an unbounded
                        // channel. This keeps the HTTP/2 flow-control window open throughout the
                        // engine's output phase, even while the listener is slow to consume events.
                        //
                        // Without decoupling, a single await foreach serialises
                        //   engine produce → read → write_to_listener → read → ...
                        // so the connection window can close whenever write_to_listener is slow,
                        // stalling the engine's writes.
                        var eventChannel = Channel.CreateUnbounded<MELVENIX.Sestra.Grpc.EngineEvent>(
                            new UnboundedChannelOptions { SingleWriter = true, SingleReader = true });

                        var readerSw     = new Stopwatch();
                        // The producer is the channel's only writer: on a normal end it completes
                        // the channel, and on any read failure, cancellation included, it
                        // completes it with that exception, so the dispatch loop below ends with
                        // the same exception.
                        var producerTask = Task.Run(async () =>
                        {
                            try
                            {
                                while (true)
                                {
                                    // The stopwatch runs only around MoveNext, so
                                    // StreamReadElapsed sums just the waits for stream data.
                                    readerSw.Start();
                                    bool hasMore = await call.ResponseStream.MoveNext(streamCts.Token).ConfigureAwait(false);
                                    readerSw.Stop();
                                    if (!hasMore) break;
                                    await eventChannel.Writer.WriteAsync(call.ResponseStream.Current, streamCts.Token).ConfigureAwait(false);
                                }
                                eventChannel.Writer.Complete();
                            }
                            catch (Exception streamEx)
                            {
                                eventChannel.Writer.Complete(streamEx);
                            }
                        });

                        var dispatchSw = new Stopwatch();
                        // ReadAllAsync ends when the producer completes the channel. An exception
                        // from a listener callback, or from an Error event, leaves this loop at
                        // once.
                        await foreach (var evt in eventChannel.Reader.ReadAllAsync().ConfigureAwait(false))
                        {
                            if (awaitingFirstEvent)
                            {
                                clientSw.Stop();
                                ChannelSetupElapsed = clientSw.Elapsed;
                                awaitingFirstEvent = false;
                            }
                            dispatchSw.Start();
                            DispatchEvent(evt, summaryResultsListener, infoHandle);
                            dispatchSw.Stop();
                        }

                        // Awaited after the loop so readerSw is read only once the producer has
                        // stopped using it.
                        await producerTask.ConfigureAwait(false);

                        StreamReadElapsed = readerSw.Elapsed;
                        DispatchElapsed   = dispatchSw.Elapsed;
                    }
                    catch (OperationCanceledException) when (streamCts.IsCancellationRequested)
                    {
                        // ExitCode can only be read after exit, so -1 marks an engine that is
                        // still running.
                        int exitCode = _engineProcess.HasExited ? _engineProcess.ExitCode : -1;
                        throw new Exception(
                            $"Engine process exited unexpectedly (exit code {exitCode}) while analysis was in progress.");
                    }
                    catch (Grpc.Core.RpcException rpcEx) when (rpcEx.StatusCode == Grpc.Core.StatusCode.Cancelled
                                                                && streamCts.IsCancellationRequested)
                    {
                        // Same mapping for the case where the cancellation surfaces as an
                        // RpcException with Cancelled status instead of an
                        // OperationCanceledException.
                        int exitCode = _engineProcess.HasExited ? _engineProcess.ExitCode : -1;
                        throw new Exception(
                            $"Engine process exited unexpectedly (exit code {exitCode}) while analysis was in progress.");
                    }
                    finally
                    {
                        // Runs on success and on failure; disposing the call cancels it on the
                        // client side before the engine is stopped.
                        streamCts.Dispose();
                        call.Dispose();
                    }
                }
                finally
                {
                    // Ensures the engine is waited for or killed, its pipes drained and the
                    // channel disposed even when dispatch threw.
                    StopEngineProcess();
                }
            }
            finally
            {
                // Sits in the outermost finally, so the stay-awake request is cleared even when
                // starting the engine failed.
                if (OperatingSystem.IsWindows()) SetThreadExecutionState(ES_CONTINUOUS); // restore normal sleep behaviour
            }
        }

        
        // ===================== EVENT DISPATCH =====================

        private void DispatchEvent(EngineEvent evt,
            ISestraSummaryResultListenerN listener, ISestraInfoN info)
        {
            // Each event kind goes to one callback; kinds with no case here, including an unset
            // event, are ignored.
            switch (evt.EventCase)
            {
                case EngineEvent.EventOneofCase.Started:
                    listener.Start();
                    break;

                case EngineEvent.EventOneofCase.Stopped:
                    listener.Stop();
                    break;

                case EngineEvent.EventOneofCase.Progress:
                    info.ReportProgress(evt.Progress.Fraction);
                    break;

                case EngineEvent.EventOneofCase.Status:
                    info.SetStatus(evt.Status.Text);
                    break;

                case EngineEvent.EventOneofCase.Result:
                    // Result types that MapResultType does not know give null, and those results
                    // are dropped without any callback.
                    var resultType = MapResultType(evt.Result.Type);
                    if (resultType != null)
                        listener.StoreResult(resultType.Value, 
                            evt.Result.Id,
                            evt.Result.Values.ToArray());
                    break;

                case EngineEvent.EventOneofCase.SifCardBatch:
                    // One batch message can hold many cards; each one is passed to the listener
                    // separately, in stream order.
                    foreach (var card in evt.SifCardBatch.Cards)
                        listener.StoreSifCard( 
                            card.CardName,
                            card.SifRef,
                            card.DataValues);
                    break;

                case EngineEvent.EventOneofCase.ResultCaseData:
                    listener.StoreResultCaseData(
                        evt.ResultCaseData.InternalResultCaseNumber,
                        evt.ResultCaseData.LoadUnit,
                        evt.ResultCaseData.LocalLoadCaseNumber,
                        evt.ResultCaseData.GlobalLoadCaseNumber,
                        evt.ResultCaseData.ExternalResultCaseNumber,
                        evt.ResultCaseData.LoadCaseName);
                    break;

                case EngineEvent.EventOneofCase.ProgramVersion:
                    listener.SetProgramVersion(evt.ProgramVersion.Version);
                    break;

                case EngineEvent.EventOneofCase.InputFiles:
                    listener.SetInputInterfaceFiles(
                        evt.InputFiles.TFile,
                        evt.InputFiles.LFile);
                    break;

                case EngineEvent.EventOneofCase.AdditionalLoadsFile:
                    listener.SetAdditionalLoadsInterfaceFile(
                        evt.AdditionalLoadsFile.Id,
                        evt.AdditionalLoadsFile.LFile);
                    break;

                case EngineEvent.EventOneofCase.Diagnostic:
                    // The diagnostic and flush levels are passed on as their numeric enum values.
                    listener.StoreMessage((int)evt.Diagnostic.Level, evt.Diagnostic.Message);
                    break;

                case EngineEvent.EventOneofCase.FlushDiagnostics:
                    listener.FlushMessage((int)evt.FlushDiagnostics.Level);
                    break;

                case EngineEvent.EventOneofCase.Error:
                    // An engine-reported error ends dispatch by throwing, and the exception leaves
                    // RunSestraAsync after the engine has been stopped.
                    throw new Exception(evt.Error.Message);
            }
        }

        /// <summary>
        /// Maps 15 wire values one-to-one onto the listener's enum; any other value returns null.
        /// </summary>
        internal static SummaryResultTypeN? MapResultType(MELVENIX.Sestra.Grpc.SummaryResultType grpcType)
        {
            return grpcType switch
            {
                SummaryResultType.MassCentre => SummaryResultTypeN.MASS_CENTRE,
                SummaryResultType.MassMatrix => SummaryResultTypeN.MASS_MATRIX,
                SummaryResultType.NodalMassCentre => SummaryResultTypeN.NODAL_MASS_CENTRE,
                SummaryResultType.NodalMassMatrix => SummaryResultTypeN.NODAL_MASS_MATRIX,
                SummaryResultType.LoadSum => SummaryResultTypeN.LOAD_SUM,
                SummaryResultType.LoadSumComplex => SummaryResultTypeN.LOAD_SUM_COMPLEX,
                SummaryResultType.ReactionForceSum => SummaryResultTypeN.REACTION_FORCE_SUM,
                SummaryResultType.ReactionForceSumComplex => SummaryResultTypeN.REACTION_FORCE_SUM_COMPLEX,
                SummaryResultType.MatrixElementReactionForceSum => SummaryResultTypeN.MATRIX_ELEMENT_REACTION_FORCE_SUM,
                SummaryResultType.MatrixElementReactionForceSumComplex => SummaryResultTypeN.MATRIX_ELEMENT_REACTION_FORCE_SUM_COMPLEX,
                SummaryResultType.EigenvaluesAndMultiplicity => SummaryResultTypeN.EIGENVALUES_AND_MULTIPLICITY,
                SummaryResultType.RcmsEigenvaluesAndMultiplicity => SummaryResultTypeN.RCMS_EIGENVALUES_AND_MULTIPLICITY,
                SummaryResultType.HydmWetSurfaceArea => SummaryResultTypeN.HYDM_WET_SURFACE_AREA,
                SummaryResultType.HydmVolumeBelowWaterLevel => SummaryResultTypeN.HYDM_VOLUME_BELOW_WATER_LEVEL,
                SummaryResultType.HydmGlobalAddedMass => SummaryResultTypeN.HYDM_GLOBAL_ADDED_MASS,
                _ => null
            };
        }

        // ===================== ENGINE PROCESS MANAGEMENT =====================

        private void StartEngineProcess(string listenAddress)
        {
            // A blank or whitespace-only setting falls back to the caller's current directory.
            string workingDir = string.IsNullOrWhiteSpace(_processWorkingDirectory)
                ? Environment.CurrentDirectory
                : Path.GetFullPath(_processWorkingDirectory);

            // Add a default --batch-size so the engine emits large SIF batches,
            // unless the caller's extra arguments already specify one.
            var effectiveExtra = _extraArguments;
            // Case-insensitive substring match, so any mention such as "--Batch-Size 10"
            // suppresses the default.
            if (!effectiveExtra.Contains("--batch-size", StringComparison.OrdinalIgnoreCase))
                effectiveExtra = $"--batch-size {DefaultBatchSize} {effectiveExtra}";

            // Example: with no extra arguments and address localhost:5123, the arguments become
            // "--grpc-listen localhost:5123 --batch-size 50000", with TrimEnd removing the
            // trailing space left by the empty extra string.
            _engineProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = _engineExePath,
                    Arguments = $"--grpc-listen {listenAddress} {effectiveExtra}".TrimEnd(),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = workingDir ?? string.Empty
                }
            };

            // Drop the OpenMP and Intel MKL thread-control variables the engine would inherit
            // from the current process, then re-apply the values defined at Machine and User level.
            var env = _engineProcess.StartInfo.Environment;
            // ToList takes a snapshot of the matching keys, so removing them does not disturb the
            // enumeration.
            foreach (var prefix in new[] { "OMP_", "MKL_", "KMP_" })
                foreach (var key in env.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList())
                    env.Remove(key);
            // User is applied after Machine, so User wins on a shared key. Example:
            // OMP_NUM_THREADS set only in this process is dropped; set to 8 at Machine and 4 at
            // User level, the engine gets 4.
            foreach (var target in new[] { EnvironmentVariableTarget.Machine, EnvironmentVariableTarget.User })
                foreach (System.Collections.DictionaryEntry de in Environment.GetEnvironmentVariables(target))
                {
                    string key = (string)de.Key;
                    if (key.StartsWith("OMP_",  StringComparison.OrdinalIgnoreCase) ||
                        key.StartsWith("MKL_",  StringComparison.OrdinalIgnoreCase) ||
                        key.StartsWith("KMP_",  StringComparison.OrdinalIgnoreCase))
                        env[key] = (string)de.Value;
                }

            // DOTNET_ROOT tells the apphost where to find the hostfxr resolver.
            env["DOTNET_ROOT"] = Path.GetDirectoryName(_engineExePath);

            // Checked before Start, so a wrong path gives a file-not-found error that names the
            // resolved path.
            if (!File.Exists(_engineExePath))
                throw new FileNotFoundException(
                    $"Sestra engine executable not found at '{_engineExePath}'. " +
                    $"Check the path resolution relative to AppContext.BaseDirectory ('{AppContext.BaseDirectory}').",
                    _engineExePath);

            _engineProcess.Start();
            _engineStarted = true;

            // Match engine priority to the caller process.
            try { _engineProcess.PriorityClass = Process.GetCurrentProcess().PriorityClass; } catch {}

            // Capture stderr asynchronously so the pipe never fills and blocks the child.
            // Happens before the READY wait so early crashes are also captured.
            string? stderrCapture = null;
            _stderrDrainTask = Task.Run(() =>
            {
                try { stderrCapture = _engineProcess.StandardError.ReadToEnd(); }
                catch { }
            });

            // Blocks until the engine writes its first line; ReadLine returns null if stdout
            // closes first, which leaves the quoted value in the error empty.
            string? readyLine = _engineProcess.StandardOutput.ReadLine();
            if (readyLine != "READY")
            {
                // Bounded waits of up to 5 s each let the error include the stderr text and exit
                // code without hanging on a stuck engine.
                _stderrDrainTask.Wait(5_000);
                _engineProcess.WaitForExit(5_000);
                string exitStr = _engineProcess.HasExited
                    ? $", exit code {_engineProcess.ExitCode}" : "";
                string stderrStr = string.IsNullOrWhiteSpace(stderrCapture)
                    ? "" : "\nEngine stderr:\n" + stderrCapture.Trim();
                // Killed here because RunSestraAsync calls StopEngineProcess only after startup
                // has returned normally.
                try { _engineProcess.Kill(); } catch { }
                throw new Exception($"Engine process failed to start. Expected 'READY', got: '{readyLine}'{exitStr}.{stderrStr}");
            }

            // Drain stdout so the pipe buffer cannot fill later and block the engine.
            _stdoutDrainTask = Task.Run(() =>
            {
                try { _engineProcess.StandardOutput.ReadToEnd(); }
                catch { }
            });
        }

        private void StopEngineProcess()
        {
            try
            {
                // TotalProcessorTime is taken only after exit, so the figure covers the whole
                // engine run.
                if (_engineStarted && _engineProcess != null && _engineProcess.HasExited)
                    EngineCpuTime = _engineProcess.TotalProcessorTime;
            }
            catch { }

            if (_engineStarted && _engineProcess != null)
            {
                try
                {
                    if (!_engineProcess.HasExited)
                    {
                        // The engine gets 10 s to finish on its own after the stream ends before
                        // it is killed.
                        _engineProcess.WaitForExit(10_000);
                        if (!_engineProcess.HasExited)
                            _engineProcess.Kill();
                    }
                }
                catch (InvalidOperationException) { }
            }

            // The channel goes first, then the drain tasks, which end once the process's pipes
            // close and are each waited at most 5 s, then the process object. Clearing the fields
            // means a later call, such as from Dispose, finds nothing left to stop.
            _channel?.Dispose();
            _channel = null;
            _stdoutDrainTask?.Wait(5_000);
            _stderrDrainTask?.Wait(5_000);
            _engineProcess?.Dispose();
            _engineProcess = null;
            _engineStarted = false;
        }

        private static int FindAvailablePort()
        {
            // Binding to port 0 lets the OS choose a free loopback port; the listener is stopped
            // at once so the engine can bind that port itself.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Uses the same teardown as the end of a run.
            StopEngineProcess();
            GC.SuppressFinalize(this);
        }
    }
}
