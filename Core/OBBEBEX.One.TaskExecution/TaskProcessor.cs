using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace OBBEBEX.One.TaskExecution
{
  /// <summary>
  /// Represents a task execution processor backed by a .NET Framework thread.
  /// </summary>
  public class TaskProcessor
  {
    readonly ManualResetEvent _execEvent;
    int _id;
    string _endPointAddress;
    bool _inproc;
    ProcessorState _state;
    bool _exitFlag;
    Thread _processingThread;
    ThreadPriority _priority = ThreadPriority.Normal;

    static int _processorIdleTime = 100; // Milliseconds
    static List<TaskProcessor> _processors = new List<TaskProcessor>();
    static bool _terminationFlag = false;
    static bool _terminateWhenQueueIsEmpty = false;

    static ITaskExecutionEvent _callback;

    static bool processingStarted = false;

    #region Processor class members

    private TaskProcessor(Int32 id)
    {
      _id = id;
      _execEvent = new ManualResetEvent(false);
    }

    /// <summary>
    /// Container of task execution processors.
    /// </summary>
    public static IEnumerable<TaskProcessor> Processors
    {
      get { return _processors; }
    }

    /// <summary>
    /// Number of task execution processors in the container.
    /// </summary>
    public static int Count { get; set; } = 1;

    /// <summary>Status description of the object.</summary>
    public string Message { get; private set; }

    /// <summary>The current job handled by the object.</summary>
    public TaskExecutionJob CurrentJob { get; private set; }

    /// <summary>Retrieves the current state of the object.</summary>
    public ProcessorState State => _state;

    /// <summary>
    /// The priority of the thread implementing the processor.
    /// </summary>
    public ThreadPriority Priority
    {
      get => _priority;
      set
      {
        _priority = value;
        if (_priority < ThreadPriority.Lowest)
          _priority = ThreadPriority.Lowest;
        if (_priority > ThreadPriority.Highest)
          _priority = ThreadPriority.Highest;
        if (_processingThread.IsAlive)
          _processingThread.Priority = _priority;
      }
    }

    #endregion Processor class members

    #region Static members

    private static void Stop(int n)
    {
      if (n > Processors.Count()) n = Processors.Count();
      for (Int32 i = 0; i<n; ++i)
      {
        var proc = _processors[0];
        while (proc.State != ProcessorState.Stopped) // Wait until it's stopped
        {
          // Notify processor of this transition
          if (Tracing.TraceLevel > TraceLevel.Off)
            Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} is now {1}.", proc._id, ProcessorState.Stopping);

          _terminationFlag = true; // Stop processing at the first event
          proc._execEvent.Set();
          Thread.Yield();
        }
        lock (_processors)
        {
          // Notify processor of this transition
          if (Tracing.TraceLevel > TraceLevel.Off)
            Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Removed processor {0}.", proc._id);

          _processors.Remove(proc);
        }
      }
    }

    private void StartProcessing()
    {
      if (_processingThread == null || !_processingThread.IsAlive)
      {
        // Notify processor of this transition
        if (Tracing.TraceLevel > TraceLevel.Off)
          Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Starting processor {0} as a new thread.", _id);
        _processingThread = new Thread(StartProcessor, 256 * 1024);
        _processingThread.Name = "TaskExecutionProcessor-" + _id;
        _processingThread.IsBackground = true;
        _processingThread.Priority = _priority;
        _processingThread.Start(this);
      }
      else
      {
        // Notify processor of this transition
        if (Tracing.TraceLevel > TraceLevel.Off)
          Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Set processor {0} to {1}.", _id, ProcessorState.Executing);
        _execEvent.Set();
      }
    }

    private void StopProcessing()
    {
      lock (_processors)
      {
        if (_processors.Contains(this))
        {
          // Notify processor of this transition
          if (Tracing.TraceLevel > TraceLevel.Off)
            Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Stop and remove processor {0}.", _id);

          _processors.Remove(this);
        }
      }
    }

    /// <summary>
    /// Starts a number of task execution processors.
    /// </summary>
    public static void Start()
    {
      // Notify processor of this transition
      if (Tracing.TraceLevel > TraceLevel.Off)
        Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Starting processor.");

      // A start after a termination starts afresh.
      if (_processors.Count == 0)
        _terminationFlag = _terminateWhenQueueIsEmpty = false;
      while (_processors.Count < Count)
      {
        var proc = new TaskProcessor(_processors.Count);
        lock (_processors)
        {
          _processors.Add(proc);
        }
        proc.StartProcessing();
      }
    }

    /// <summary>
    /// Starts a number of task execution processors.
    /// </summary>
    /// <param name="callback">Receives the task execution events.</param>
    public static void Start(Action<TaskExecutionEvent> callback)
    {
      _callback = new ActionEventHandler(callback);
      Start();
    }

    /// <summary>
    /// Starts a number of task execution processors.
    /// </summary>
    /// <param name="callback">Receives the task execution events.</param>
    public static void Start(ITaskExecutionEvent callback)
    {
      _callback = callback;
      Start();
    }

    /// <summary>
    /// Terminates the task execution processors.
    /// </summary>
    /// <param name="waitUntilQueueIsEmpty">If true, it waits until all queued jobs have been processed</param>
    public static void Terminate(bool waitUntilQueueIsEmpty)
    {
      // Notify processor of this transition
      if (Tracing.TraceLevel > TraceLevel.Off)
        Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Data processor handler is terminating.");

      _terminateWhenQueueIsEmpty = waitUntilQueueIsEmpty;
      _terminationFlag = true;
    }

    /// <summary>
    /// Terminates the task execution processors.
    /// </summary>
    /// <param name="waitUntilQueueIsEmpty">If true, it waits until all queued jobs have been processed</param>
    public static Task TerminateAsync(bool waitUntilQueueIsEmpty)
    {
      return Task.Factory.StartNew(() =>
      {
        // Notify processor of this transition
        if (Tracing.TraceLevel > TraceLevel.Off)
          Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Data processor handler is terminating.");
        _terminateWhenQueueIsEmpty = waitUntilQueueIsEmpty;
        _terminationFlag = true;
        for (Int32 i = 0; i < 60; ++i)
        {
          if (_processors.Count == 0) break;
          Thread.Sleep(1000);
          // milliseconds of wait
        }
      });
    }

    /// <summary>
    /// Entry point for a new thread
    /// </summary>
    /// <param name="p"></param>
    private static void StartProcessor(object p)
    {
      TaskProcessor proc = p as TaskProcessor;
      if (proc != null)
        proc.Run();
    }

    private void Run()
    {
      // Notify processor of this transition
      if (Tracing.TraceLevel > TraceLevel.Off)
        Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Starting processor {0}.", _id);
      do
      {
        if (JobQueueHandler.HasPendingJobs)
        {
          Message = "Acquiring job.";
          CurrentJob = JobQueueHandler.ExecuteJob();
          if (CurrentJob != null)
          {
            // Execute job
            _state = ProcessorState.Executing;
            Message = "Executing job: " + CurrentJob.JobId;
            // Notify processor of this transition
            if (Tracing.TraceLevel > TraceLevel.Off)
              Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} is now {1} job for client {2}.", _id, ProcessorState.Executing, CurrentJob.JobId);

            ExecutionDispatcher.Execute(CurrentJob, CurrentJob.ExecutionContext, _callback);
            Message = null;
            CurrentJob = null;
          }
          else
          {
            Message = "No pending job found.";
            // Suspend thread waiting for event and while waiting test for termination on timeout
            if (Tracing.TraceLevel > TraceLevel.Off)
              Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events ....", _id);
            if (_execEvent.WaitOne(_processorIdleTime))
            {
              // Event received
              if (Tracing.TraceLevel > TraceLevel.Off)
                Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events - received event.", _id);
              _execEvent.Reset();
            }
            else
            {
              // Wait timed out
              if (_terminationFlag) _exitFlag = true; // Terminate if requested
              if (Tracing.TraceLevel > TraceLevel.Off)
                Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events - {1}.", _id, _terminationFlag? "wait cancelled": "time-out");

            }
          }
        }// If there was a pending job
        else
        {
          Message = "There are no pending jobs.";
          // Suspend thread waiting for event and while waiting test for termination on timeout
          if (Tracing.TraceLevel > TraceLevel.Off)
            Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events ....", _id);
          if (_execEvent.WaitOne(_processorIdleTime))
          {
            // Event received
            if (Tracing.TraceLevel > TraceLevel.Off)
              Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events - received event.", _id);
            _execEvent.Reset();
          }
          else
          {
            // Wait timed out
            if (_terminationFlag && _terminateWhenQueueIsEmpty && !_exitFlag)
            {
              // Notify processor of this transition
              if (Tracing.TraceLevel > TraceLevel.Off)
                Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} is starting shut-down procedure (waiting for last termination).", _id);
              _terminationFlag = false;
              while (!_terminationFlag)
              {
                if (JobQueueHandler.HasExecutingJobs)
                  Thread.Sleep(_processorIdleTime); // Wait until all jobs on this processor are complete
                else
                {
                  // Notify processor of this transition
                  if (Tracing.TraceLevel > TraceLevel.Off)
                    Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} has finished shut-down procedure.", _id);
                  _exitFlag = true;
                  _terminationFlag = true; // the other processors shut down the same way
                  break;
                }
              }
            }
            else if (_terminationFlag) _exitFlag = true; // Terminate immediately
            if (Tracing.TraceLevel > TraceLevel.Off)
              Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} waiting for events - {1}.", _id, _terminationFlag? "wait cancelled": "time-out");

          }
        }
      } while (!_exitFlag);
      _state = ProcessorState.Stopped;
      Message = "Processor is stopped.";
      StopProcessing();
      // Notify processor of this transition
      if (Tracing.TraceLevel > TraceLevel.Off)
        Tracer.TraceEvent(TraceLevel.Info, LogSource.Local, "Processor {0} is now {1}.", _id, _state);
    }

    #endregion Static members
  }
}
