using System;
using System.Collections.Generic;

namespace OBBEBEX.One.TaskExecution
{
  /// <summary>
  /// Handles the queue of pending jobs and the lists of executing, completed,
  /// aborted, faulted and suspended jobs.
  /// </summary>
  internal static class JobQueueHandler
  {
    static object _queueLock = new object();
    static MessageQueue<TaskExecutionJob> _pendingJobQueue = new MessageQueue<TaskExecutionJob>();
    static List<TaskExecutionJob> _completedJobs = new List<TaskExecutionJob>();
    static List<TaskExecutionJob> _abortedJobs = new List<TaskExecutionJob>();
    static List<TaskExecutionJob> _faultedJobs = new List<TaskExecutionJob>();
    static List<TaskExecutionJob> _suspendedJobs = new List<TaskExecutionJob>();
    static Dictionary<Guid, TaskExecutionJob> _executingJobs = new Dictionary<Guid, TaskExecutionJob>();
    static Dictionary<Guid, TaskExecutionJob> _jobTable = new Dictionary<Guid, TaskExecutionJob>();


    /// <summary>
    /// Retrieves whether the pending messages queue contains messages to process
    /// </summary>
    public static bool HasPendingJobs { get { return _pendingJobQueue.HasPendingMessages; } }

    /// <summary>
    /// Retrieves whether any messages are being processed
    /// </summary>
    public static bool HasExecutingJobs { get { return _executingJobs.Count > 0; } }

    /// <summary>
    /// Checks for a task and returns true if it is pending execution.
    /// </summary>
    /// <param name="jobId"></param>
    /// <returns></returns>
    public static bool JobIsPending(Guid jobId)
    {
      lock (_queueLock)
      {
        return _pendingJobQueue.MessageIsPending(jobId);
      }
    }

    /// <summary>
    /// Checks for a task and returns true if it is executing.
    /// </summary>
    /// <param name="jobId"></param>
    /// <returns></returns>
    public static bool JobIsExecuting(Guid jobId)
    {
      lock (_queueLock)
      {
        return _executingJobs.ContainsKey(jobId);
      }
    }

    /*
     * State transitions relating to pending and executing queues
     *
     * + Pending
     * + Executing
     * + Completed
     * + Aborted
     * + Faulted
     *
     * When a client task is submitted:
     * + The task is scheduled, i.e. put in the jobQueue.
     * When the job processor gets a job:
     * + The job is removed from the jobQueue and moved to the executingClients.
     * When the job processor completes a job:
     * + The job is removed from the executingClients
     * + The job is put in the completedJobs queue.
     * When a job is aborted:
     * + The job is put in the abortedJobs queue.
     * When a job is faulted:
     * + The job is put in the faultedJobs queue.
     */

    /// <summary>
    /// Get a scheduled job.
    /// </summary>
    /// <param name="jobId"></param>
    /// <returns></returns>
    public static TaskExecutionJob GetJob(Guid jobId)
    {
      lock (_queueLock)
      {
        if (_jobTable.ContainsKey(jobId))
          return _jobTable[jobId];
        return null;
      }
    }

    /// <summary>
    /// Schedule a job by adding it to the job queue.
    /// </summary>
    /// <param name="job"></param>
    public static void ScheduleJob(TaskExecutionJob job)
    {
      lock (_queueLock)
      {
        // If not in the queue, add it
        if (!_pendingJobQueue.MessageIsPending(job.JobId))
        {
          _pendingJobQueue.AddMessage(job.Priority, job.JobId, job);
          _jobTable[job.JobId] = job;
        }
      }
    }

    /// <summary>
    /// Reschedule a job that has been suspended.
    /// </summary>
    /// <param name="job"></param>
    /// 
    public static void RescheduleJob(TaskExecutionJob job)
    {
      lock (_queueLock)
      {
        // If not pending, put it back in queue
        if (!JobQueueHandler._pendingJobQueue.MessageIsPending(job.JobId))
        {
          JobQueueHandler._pendingJobQueue.AddMessage(job.Priority, job.JobId, job);
          JobQueueHandler._jobTable[job.JobId] = job;
        }
        // Remove it from the suspended queue
        JobQueueHandler._suspendedJobs.Remove(job);
      }
    }

    /// <summary>
    /// Removes a job. First check pending messages and if not found
    /// look into executing jobs.
    /// </summary>
    /// <param name="jobId"></param>
    public static void RemoveJob(Guid jobId)
    {
      lock (_queueLock)
      {
        // If it is in the pending queue, we remove it
        if (_pendingJobQueue.MessageIsPending(jobId))
        {
          _pendingJobQueue.Remove(jobId);
        }

        // If it is in progress, we remove it from the executing jobs
        else if (_executingJobs.ContainsKey(jobId))
        {
          _executingJobs.Remove(jobId);
        }

        if (_jobTable.ContainsKey(jobId))
          _jobTable.Remove(jobId);
      }
    }

    /// <summary>
    /// Mark a job as completed. This means that the job has exited all of its life cycle stages.
    /// </summary>
    /// <param name="jobId"></param>
    public static void CompleteJob(Guid jobId)
    {
      lock (_queueLock)
      {
        // Locate the client and insert into the correct job queue
        if (Guid.Empty.Equals(jobId))
          return;
        if (_pendingJobQueue.HasMessage(jobId))
          _pendingJobQueue.Remove(jobId);
        else if (!_executingJobs.ContainsKey(jobId))
          return; // May have been cancelled or aborted

        _jobTable.Remove(jobId, out TaskExecutionJob job); // a pending job is held in the job table
        if (job == null)
          _executingJobs.TryGetValue(jobId, out job);
        if (job != null)
        {
          job.FinalizedTime = DateTime.Now;
          _completedJobs.Add(job);
          _executingJobs.Remove(jobId);

          // Maintain only a limited number of completed jobs
          if (_completedJobs.Count > 100)
          {
            // Remove 10 of the oldest completed jobs
            _completedJobs.RemoveRange(0, 10);
          }
        }
      }
    }

    /// <summary>
    /// Mark a job as aborted. This means that the job has just been killed, and is
    /// differentiated from other completing actions.
    /// </summary>
    /// <param name="jobId"></param>
    public static void AbortJob(Guid jobId)
    {
      lock (_queueLock)
      {
        // Locate the client and insert into the correct job queue
        if (Guid.Empty.Equals(jobId))
          return;

        if (_pendingJobQueue.HasMessage(jobId))
          _pendingJobQueue.Remove(jobId);
        else if (!_executingJobs.ContainsKey(jobId))
          return; // May have been cancelled or aborted

        _jobTable.Remove(jobId, out TaskExecutionJob job); // a pending job is held in the job table
        if (job == null)
          _executingJobs.TryGetValue(jobId, out job);
        if (job != null)
        {
          _abortedJobs.Add(job);
          _executingJobs.Remove(jobId);
          job.FinalizedTime = DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Mark a job as faulted, i.e. that it has failed to perform its tasks. This is usually the result
    /// of a bug or programming error, not the result of unsuccessfully resolving runtime errors.
    /// </summary>
    /// <param name="jobId"></param>
    public static void FaultJob(Guid jobId)
    {
      lock (_queueLock)
      {
        // Locate the client and insert into the correct job queue
        if (Guid.Empty.Equals(jobId))
          return;

        if (_pendingJobQueue.HasMessage(jobId))
          _pendingJobQueue.Remove(jobId);
        else if (!_executingJobs.ContainsKey(jobId))
          return; // May have been cancelled or aborted

        _jobTable.Remove(jobId, out TaskExecutionJob job); // a pending job is held in the job table
        if (job == null)
          _executingJobs.TryGetValue(jobId, out job);
        if (job != null)
        {
          _faultedJobs.Add(job);
          _executingJobs.Remove(jobId);
          job.FinalizedTime = DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Mark a job as suspended, doesn't means that the job is executing. This need to be 
    /// explicitly resumed.
    /// </summary>
    /// <param name="jobId"></param>
    /// 
    public static void SuspendJob(Guid jobId)
    {
      lock (_queueLock)
      {
        if (!JobIsPending(jobId) && !JobIsExecuting(jobId)) // if want to suspend the job. it must in pending or executing queue
          return;
        if (JobIsPending(jobId))                 // get the job from pending queue, remove, and move to suspended queue
        {
          var job = GetJob(jobId);
          _pendingJobQueue.Remove(jobId);
          _jobTable.Remove(jobId);
          _suspendedJobs.Add(job);
        } else if (JobIsExecuting(jobId))        // get the job from executing queue, remove, and move to suspended queue
        {
          var job = _executingJobs[jobId];
          _jobTable.Remove(jobId);
          _executingJobs.Remove(jobId);
          _suspendedJobs.Add(job);
        }
      }
    }

    /// <summary>
    /// Resume a the job that been suspended. This is explicitly action, called by user and
    /// the suspendtime will be updated. This method will only resume job that in suspended queue.
    /// </summary>
    /// <param name="jobId"></param>
    /// 
    public static void ResumeJob(Guid jobId)
    {
      lock (_queueLock)
      {
        TaskExecutionJob job;
        foreach (TaskExecutionJob j in _suspendedJobs)
        {
          if (j.JobId.Equals(jobId))
          {
            job = j;
            _suspendedJobs.Remove(j);
            RescheduleJob(job);
            break;
          }
        }
      }    
    }

    /// <summary>
    /// Retrieves the next pending job without removing it from the queue.
    /// </summary>
    /// <returns></returns>
    public static TaskExecutionJob PeekJob()
    {
      lock (_queueLock)
      {
        if (_pendingJobQueue.Count == 0)
          return null;

        return _pendingJobQueue.Peek();
      }
    }

    /// <summary>
    /// Pops the deepest queued job and adds it to running jobs. This job
    /// should at the end be moved to completed, aborted, or faulted list.
    /// </summary>
    /// <returns></returns>
    public static TaskExecutionJob ExecuteJob()
    {
      lock (_queueLock)
      {
        if (_pendingJobQueue.Count == 0)
          return null;

        TaskExecutionJob msg = _pendingJobQueue.Dequeue();
        if (msg != null)
        {
          _executingJobs[msg.JobId] = msg;
          _jobTable.Remove(msg.JobId);
        }
        
        return msg;
      }
    }

    /// <summary>
    /// List new in pending queue for user
    /// </summary>
    ///
    public static TaskExecutionJob[] PendingJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          _pendingJobQueue.CopyTo(list);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all jobs (all queues) for display
    /// </summary>
    public static TaskExecutionJob[] AllJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          _pendingJobQueue.CopyTo(list);
          list.AddRange(_completedJobs);
          list.AddRange(_abortedJobs);
          list.AddRange(_faultedJobs);
          list.AddRange(_suspendedJobs);
          list.AddRange(_executingJobs.Values);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all completed jobs for display
    /// </summary>
    public static TaskExecutionJob[] CompletedJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          list.AddRange(_completedJobs);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all faulted jobs for display
    /// </summary>
    public static TaskExecutionJob[] FaultedJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          list.AddRange(_faultedJobs);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all executing jobs for display
    /// </summary>
    public static TaskExecutionJob[] ExecutingJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          list.AddRange(_executingJobs.Values);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all aborted jobs for display
    /// </summary>
    public static TaskExecutionJob[] AbortedJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          list.AddRange(_abortedJobs);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// List all suspended jobs for display
    /// </summary>
    public static TaskExecutionJob[] SuspendedJobs
    {
      get
      {
        lock (_queueLock)
        {
          List<TaskExecutionJob> list = new List<TaskExecutionJob>();
          list.AddRange(_suspendedJobs);
          return list.ToArray();
        }
      }
    }

    /// <summary>
    /// Unblocks the pending job queue.
    /// </summary>
    public static void CloseQueue()
    {
      lock (_queueLock)
      {
        _pendingJobQueue.Unblock();
      }
    }

    ///
    /// Cancel all messages
    ///
    public static void Flush()
    {
      lock (_queueLock)
      {
        _pendingJobQueue.Clear();
      }
    }

  }
}
