/*
 * Drives the static TaskProcessor pool through TaskExecutionClient. Each test starts two
 * processors in the constructor and terminates them in Dispose, queues jobs built from delegates
 * or an external program, and checks completion, suspend and resume, abort, faults and the
 * serialization of a job's profile. Because the pool is process-wide, the collection keeps these
 * tests from overlapping.
 */
using System.Diagnostics;
using System.Runtime.Serialization;
using Allegro.TaskExecution.Executors;
using OBBEBEX.One.TaskExecution;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Xunit;

namespace Tests.TaskExecution;

[Collection("TaskProcessor")]
public class TaskProcessorTests : IDisposable
{
    private readonly TaskExecutionClient client = new();

    public TaskProcessorTests()
    {
        TaskProcessor.Count = 2;
        TaskProcessor.Start();
    }

    public void Dispose()
    {
        TaskProcessor.TerminateAsync(false).Wait();
    }

    /// <summary>
    /// Polls the condition every 20 ms and fails the test once 20 seconds have passed.
    /// </summary>
    private static void WaitUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            Thread.Sleep(20);
        }
    }

    [Fact]
    public void ProcessorsRunQueuedJobsIncludingAProgramAndTerminate()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // The shell sleeps 1.5 s and then writes "done" to out.txt in the temporary directory,
        // which the test reads back after the wait.
        var program = new ExecuteProgram { Program = "/bin/sh", Arguments = "-c \"sleep 1.5; echo done > out.txt\"", WorkingDirectory = dir };
        var programJob = client.GetJob(client.QueueTask(program, new BasicTaskExecutionContext(), TaskExecutionJob.DefaultPriority, false));
        var list = new List<string>();
        var actionJob = new TaskExecutionJob(new ExecuteActionTask<List<string>>(l => l.Add("ran")), list, TaskExecutionJob.HighPriority, false);
        var states = new List<TaskExecutionJobState>();
        // Callbacks may run on processor threads, so the state list is locked both when it is
        // written here and when WaitUntil reads it.
        actionJob.AddCallback(e => { lock (states) states.Add(e.JobState); });
        client.QueueJob(actionJob, false);

        Assert.True(client.Wait(actionJob).JobHasCompleted);
        Assert.True(client.Wait(programJob).JobHasCompleted);

        Assert.Equal(new[] { "ran" }, list);
        // The state is polled instead of asserted at once, so the test does not rely on the
        // Completed callback having run by the time Wait returned.
        WaitUntil(() => { lock (states) return states.Contains(TaskExecutionJobState.Completed); });
        Assert.Equal("done", File.ReadAllText(Path.Combine(dir, "out.txt")).Trim());
        Assert.Contains(programJob.Events, e => e.EventType == TaskExecutionEventType.TaskProgress && e.Message.StartsWith("Process running"));
        Assert.Contains(client.GetCompletedJobs(), j => j.JobId == programJob.JobId);

        // The test terminates the pool itself and expects no processors to remain; Dispose
        // terminates it again afterwards.
        TaskProcessor.TerminateAsync(true).Wait();
        Assert.Empty(TaskProcessor.Processors);
    }

    private class Counter
    {
        public int Count;
    }

    [Fact]
    public void ARunningJobSuspendsResumesAndAborts()
    {
        var counter = new Counter();
        var task = new ExecuteActionTask<Counter>((scope, c) =>
        {
            while (true)
            {
                // The loop never ends on its own: it pauses or stops only through this check,
                // which is where suspend and abort take effect.
                scope.CheckIfSuspendOrAbort();
                Interlocked.Increment(ref c.Count);
                Thread.Sleep(5);
            }
        });
        var job = new TaskExecutionJob(task, counter, TaskExecutionJob.DefaultPriority, false);
        client.QueueJob(job, false);
        WaitUntil(() => counter.Count > 0);

        client.Suspend(job.JobId);
        Assert.Equal(TaskExecutionJobState.Suspended, client.GetJobState(job.JobId));
        Thread.Sleep(100);
        var whileSuspended = counter.Count;
        Thread.Sleep(200);
        // One step may already be past the check when the suspension lands, so the count may grow
        // by at most one while the job is suspended.
        Assert.InRange(counter.Count, whileSuspended, whileSuspended + 1);
        Assert.Contains(client.GetSuspendedJobs(), j => j.JobId == job.JobId);

        client.Resume(job.JobId);
        // More than five further steps show that the job runs again after the resume.
        WaitUntil(() => counter.Count > whileSuspended + 5);

        client.Abort(job.JobId);
        Assert.True(client.Wait(job).JobHasCompleted);
        Assert.Equal(TaskExecutionJobState.Aborted, job.State);
        Assert.Contains(client.GetAbortedJobs(), j => j.JobId == job.JobId);
    }

    [Fact]
    public void AJobAbortedWhileStillQueuedIsListedAmongTheAbortedJobs()
    {
        // The processors are stopped first so the job stays queued, and the abort hits a job that
        // never started.
        TaskProcessor.TerminateAsync(false).Wait();
        var job = new TaskExecutionJob(new ExecuteActionTask<string>(s => { }), "x", TaskExecutionJob.DefaultPriority, false);
        client.QueueJob(job, false);

        client.Abort(job.JobId);

        Assert.Equal(TaskExecutionJobState.Aborted, job.State);
        Assert.Contains(client.GetAbortedJobs(), j => j.JobId == job.JobId);
        Assert.DoesNotContain(client.GetPendingJobs(), j => j.JobId == job.JobId);
    }

    [Fact]
    public void AJobsProcessingProfileKeepsItsCapabilityRequirementWhenItIsSerialized()
    {
        var requirement = new NamedCapabilityRequirement { RequiredCapabilityName = "solver" };
        var job = new TaskExecutionJob(new ExecuteActionTask<string>(s => { }) { RequiredCapability = requirement }, "x", TaskExecutionJob.DefaultPriority, false);
        job.Start();

        // Writing to Stream.Null discards the output; the check is that serializing the profile
        // leaves its requirement list holding the same requirement.
        new DataContractSerializer(typeof(JobProcessingProfile)).WriteObject(Stream.Null, job.ProcessingProfile);

        Assert.Equal(new[] { requirement }, job.ProcessingProfile.ProcessingRequirements);
    }

    [Fact]
    public void AFailingJobIsFaultedAndItsWaitThrows()
    {
        var job = new TaskExecutionJob(new ExecuteActionTask<string>(s => throw new InvalidOperationException("bad " + s)), "input", TaskExecutionJob.DefaultPriority, false);
        client.QueueJob(job, false);

        var error = Assert.Throws<TaskExecutionException>(() => client.Wait(job));

        // The exception's message reaches the execution event unchanged: "bad " followed by the
        // job's input "input".
        Assert.Equal("bad input", error.ExecutionEvent.Message);
        Assert.Contains(client.GetFaultedJobs(), j => j.JobId == job.JobId);
        // A negative priority is rejected when the job is constructed.
        Assert.Throws<ArgumentOutOfRangeException>(() => new TaskExecutionJob(new ExecuteActionTask<string>(s => { }), "x", -1, false));
    }
}
