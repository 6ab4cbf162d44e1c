/*
 * Exercises the task execution model: CompositeExecutableTask with a conditional, a foreach,
 * abort, continue-on-error and dependency ordering, DataAdapterTask, an XML round trip and
 * per-item runs of ExecutableTaskContainer, and the licence check in ExecutableTaskBase. Most
 * tests use RunData as the context, and its Log records which steps ran and in what order. The
 * licence test sets the static ExecutableTaskBase.TaskLicenseService and resets it to null in a
 * finally block, because that setting outlives the test.
 */
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Serialization;
using Allegro.TaskExecution;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using Xunit;

namespace Tests.TaskExecution;

public class ExecutionModelTests
{
    /// <summary>
    /// The context handed to every task of a run; Flag drives the conditional and Items feed the
    /// foreach.
    /// </summary>
    public class RunData
    {
        public List<string> Log { get; } = new();
        public bool Flag { get; set; }
        public int[] Items { get; set; } = Array.Empty<int>();
    }

    /// <summary>
    /// Builds a leaf task that appends its name to the log, locking the list because subtasks may
    /// add to it from more than one thread.
    /// </summary>
    private static ExecuteActionTask<RunData> Step(string name) => new(d => { lock (d.Log) d.Log.Add(name); });

    [Fact]
    public void CompositeRunsConditionAndForeachInOrderAndReportsProgress()
    {
        // A ConcurrentBag because the foreach body may add from several threads; its contents are
        // sorted before the check.
        var seen = new ConcurrentBag<int>();
        var composite = new CompositeExecutableTask(
            Step("first"),
            new ConditionalTask<RunData> { If = d => d.Flag, Then = Step("then"), Else = Step("else") },
            new Foreach<RunData, int>
            {
                In = d => d.Items,
                Do = new ExecuteActionTask<int>(seen.Add),
                Finally = (d, items) => d.Log.Add("sum " + items.Sum()),
            })
        { RunSequentially = true };
        var events = new List<(TaskProgressEventType, double)>();
        // The handler locks the list because progress can be reported from other threads.
        composite.NotifyProgress((task, ctx, type, progress, message, attachment) => { lock (events) events.Add((type, progress)); });

        var data = new RunData { Flag = true, Items = new[] { 1, 2, 3, 4 } };
        // Execute takes a Scope built on the composite, together with the same data object.
        composite.Execute(new Scope(composite, data), data);

        // Flag is true, so only the Then branch logs; after the foreach body the Finally callback
        // sums the items 1+2+3+4 = 10.
        Assert.Equal(new[] { "first", "then", "sum 10" }, data.Log);
        Assert.Equal(new[] { 1, 2, 3, 4 }, seen.OrderBy(i => i));
        // Exactly three TaskStarted events are expected, the progress values must never decrease,
        // and the last event must be TaskCompleted at 1.0.
        Assert.Equal(3, events.Count(e => e.Item1 == TaskProgressEventType.TaskStarted));
        Assert.Equal((TaskProgressEventType.TaskCompleted, 1.0), events.Last());
        Assert.True(events.Select(e => e.Item2).SequenceEqual(events.Select(e => e.Item2).OrderBy(p => p)));
    }

    [Fact]
    public void AbortStopsTheRemainingSubtasks()
    {
        // The middle task uses the overload that receives the scope, so it can call Abort on it.
        var composite = new CompositeExecutableTask(
            Step("first"),
            new ExecuteActionTask<RunData>((scope, d) => { d.Log.Add("abort"); scope.Abort(); }),
            Step("never"))
        { RunSequentially = true };
        var events = new List<TaskProgressEventType>();
        composite.NotifyProgress((task, ctx, type, progress, message, attachment) => events.Add(type));
        var data = new RunData();

        // Abort surfaces as an AggregateException wrapping ExecutableTaskAbortException, and the
        // third step never logs.
        var error = Assert.Throws<AggregateException>(() => composite.Execute(new Scope(composite, data), data));

        Assert.IsType<ExecutableTaskAbortException>(error.InnerException);
        Assert.Equal(new[] { "first", "abort" }, data.Log);
        Assert.Contains(TaskProgressEventType.TaskAborted, events);
    }

    [Fact]
    public void ContinueOnErrorRunsTheRestAndRaisesTheFailuresTogether()
    {
        // With ContinueOnError the first task's failure does not stop the second task; the failure
        // is raised after both have run, so Flatten finds the single inner exception "one".
        var composite = new CompositeExecutableTask(
            new ExecuteActionTask<RunData>(d => throw new InvalidOperationException("one")),
            Step("second"))
        { RunSequentially = true, ContinueOnError = true };
        var data = new RunData();

        var error = Assert.Throws<AggregateException>(() => composite.Execute(new Scope(composite, data), data));

        Assert.Equal("one", error.Flatten().InnerExceptions.Single().Message);
        Assert.Equal(new[] { "second" }, data.Log);
    }

    [Fact]
    public void SubtasksRunAfterTheTasksTheyDependOn()
    {
        var last = Step("last");
        var first = Step("first");
        // last is listed first in the composite but depends on first, so the dependency decides
        // the run order, not the list order.
        last.DependsOn(first);
        var composite = new CompositeExecutableTask(last, first) { RunSequentially = true };
        var data = new RunData();

        composite.Execute(new Scope(composite, data), data);

        Assert.Equal(new[] { "first", "last" }, data.Log);
        Assert.Same(composite, first.ParentExecutableTask);
        Assert.Same(composite, first.RootExecutableTask);
        // FindAll with an always-true filter returns the composite itself, then its subtasks in
        // the order they were added.
        Assert.Equal(new IExecutableTask[] { composite, last, first }, composite.FindAll(t => true));
    }

    [Fact]
    public void DataAdapterHandsTheSubtaskResultBack()
    {
        // InputConverter hands the subtask a copy of the log, and OutputConverter appends the
        // subtask's list back onto the original.
        var adapter = new DataAdapterTask<RunData, List<string>>
        {
            SubTask = new ExecuteActionTask<List<string>>(l => l.Add("x")),
            InputConverter = d => new List<string>(d.Log),
            OutputConverter = (d, l) => d.Log.AddRange(l),
        };
        var data = new RunData();
        data.Log.Add("a");

        adapter.Execute(data);

        // Trace: the copy ['a'] becomes ['a', 'x'] in the subtask, and appending it to the
        // original ['a'] gives a, a, x.
        Assert.Equal(new[] { "a", "a", "x" }, data.Log);
    }

    [Fact]
    public void ContainerSerialisesToXmlAndBack()
    {
        var inner = new CompositeExecutableTask { Name = "inner", RunSequentially = true };
        inner.TaskContainer.Tasks.Add(new ExecuteActionTask { Name = "leaf", EstimatedDuration = 2.5 });
        var container = new ExecutableTaskContainer { MaxDegreeOfParallelism = 3, ContinueOnError = true };
        container.Tasks.Add(inner);

        // The round trip checks that the container's settings, the nested composite's Oid and
        // RunSequentially, and the leaf's name and duration all survive XML.
        var serializer = new XmlSerializer(typeof(ExecutableTaskContainer));
        var text = new StringWriter();
        serializer.Serialize(text, container);
        var copy = (ExecutableTaskContainer)serializer.Deserialize(new StringReader(text.ToString()));

        Assert.Equal(3, copy.MaxDegreeOfParallelism);
        Assert.True(copy.ContinueOnError);
        var innerCopy = Assert.IsType<CompositeExecutableTask>(Assert.Single(copy.Tasks));
        Assert.Equal(inner.Oid, innerCopy.Oid);
        Assert.True(innerCopy.RunSequentially);
        // The composite's estimated duration is expected to equal that of its single leaf, 2.5.
        Assert.Equal(2.5, innerCopy.GetEstimatedDuration());
        Assert.Equal("leaf", Assert.IsType<ExecuteActionTask>(Assert.Single(innerCopy.TaskContainer.Tasks)).Name);
    }

    [Fact]
    public void ContainerRunsItsTasksForEachItem()
    {
        var seen = new ConcurrentBag<string>();
        var container = new ExecutableTaskContainer();
        container.Tasks.Add(new ExecuteActionTask<string>(s => seen.Add("a" + s)));
        container.Tasks.Add(new ExecuteActionTask<string>(s => seen.Add("b" + s)));

        // Given an array as the context, each task runs once per element: two tasks times two
        // items give four entries, sorted before the check because their order is not fixed.
        container.Execute(null, new[] { "1", "2" }, false);

        Assert.Equal(new[] { "a1", "a2", "b1", "b2" }, seen.OrderBy(s => s));
    }

    /// <summary>
    /// The attribute names the licence key that is checked out before the task runs and checked in
    /// after it.
    /// </summary>
    [RequiredLicense("TaskFeature")]
    private class LicensedTask : ExecutableTaskBase
    {
        public bool Ran;
        protected override void ExecuteTask(IScope scope, object context) => Ran = true;
    }

    /// <summary>
    /// Records each check-out and check-in; when Grant is false a check-out throws, and the task
    /// must then not run.
    /// </summary>
    private class Licences : ITaskLicenseService
    {
        public List<string> Calls = new();
        public bool Grant;
        public void CheckOutLicense(string licenseKey)
        {
            Calls.Add("out " + licenseKey);
            if (!Grant)
                throw new UnauthorizedAccessException("Licence " + licenseKey + " not available.");
        }
        public void CheckInLicense(string licenseKey) => Calls.Add("in " + licenseKey);
    }

    [Fact]
    public void ALicensedTaskRunsOnlyWithItsLicenceCheckedOut()
    {
        var task = new LicensedTask();
        var refusing = new Licences();
        // TaskLicenseService is static, so this setting affects every task until the finally block
        // clears it.
        ExecutableTaskBase.TaskLicenseService = refusing;
        try
        {
            Assert.Throws<UnauthorizedAccessException>(() => task.Execute(null));
            Assert.False(task.Ran);
            Assert.Equal(new[] { "out TaskFeature" }, refusing.Calls);

            var granting = new Licences { Grant = true };
            ExecutableTaskBase.TaskLicenseService = granting;
            task.Execute(null);
            Assert.True(task.Ran);
            Assert.Equal(new[] { "out TaskFeature", "in TaskFeature" }, granting.Calls);

            // With no licence service set, the test expects a licensed task to be refused as well.
            ExecutableTaskBase.TaskLicenseService = null;
            task.Ran = false;
            Assert.Throws<UnauthorizedAccessException>(() => task.Execute(null));
            Assert.False(task.Ran);
        }
        finally
        {
            ExecutableTaskBase.TaskLicenseService = null;
        }
    }
}
