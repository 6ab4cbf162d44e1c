/*
 * Runs a list of tasks once for each context item, giving each item its own subtask scope, either
 * in order or in parallel, and gathers the failures into one AggregateException. Execute creates
 * all scopes and attaches the context before any task runs. The exceptions queue is reset on each
 * call and is shared by the parallel workers. Instances also round-trip through XML: the settings
 * become attributes, and each task becomes a Task element carrying its assembly-qualified type
 * name, which ReadXml resolves in order to deserialize it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Allegro.TaskExecution;
using ScopeExtensions = Allegro.TaskExecution.ScopeExtensions;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace OBBEBEX.One.TaskExecution.ExecutionModel
{
    public class ExecutableTaskContainer : IXmlSerializable
    {
        /// <summary>
        /// A concurrent queue, because parallel subtasks can enqueue failures at the same time.
        /// </summary>
        private ConcurrentQueue<Exception> exceptions;
        private int _MaxDegreeOfParallelism;
        private bool _ContinueOnError;
        private IList<IExecutableTask> _Tasks;

        public ExecutableTaskContainer()
        {
            _Tasks = new List<IExecutableTask>();
        }

        public int MaxDegreeOfParallelism { get { return _MaxDegreeOfParallelism; } set { _MaxDegreeOfParallelism = value; } }

        public bool ContinueOnError { get { return _ContinueOnError; } set { _ContinueOnError = value; } }

        public IList<IExecutableTask> Tasks { get => _Tasks; set => _Tasks = value; }

        public void Execute(IScope scope, IEnumerable context, bool runSequentially)
        {
            // Materialized once so that the count and indexing stay stable; a null context throws
            // here from Cast.
            IList<object> contextList = context.Cast<object>().ToList();

            // Create empty subtask scopes.
            List<IScope> subtaskScopes = new List<IScope>(contextList.Count);
            // One scope per item. An empty context gives no scopes, and nothing runs.
            for (int i = 0; i < contextList.Count; i++)
                subtaskScopes.Add(ScopeExtensions.CreateSubtaskScope(scope));

            // Set context for each sub-task scope.
            for (int i = 0; i < contextList.Count; i++)
                subtaskScopes[i].AddContext(contextList[i]);

            // Execute.
            exceptions = new ConcurrentQueue<Exception>();

            Action<int> executeSubtask = i =>
            {
                // A null task list turns every subtask into a no-op.
                if (Tasks == null)
                    return;

                // The tasks of one subtask run in list order on the same scope.
                foreach (IExecutableTask task in Tasks)
                {
                    try
                    {
                        task.Execute(subtaskScopes[i]);
                    }
                    catch (Exception ex)
                    {
                        // Each failure is queued before any rethrow.
                        exceptions.Enqueue(ex);
                        // With ContinueOnError false, the rethrow skips this item's remaining
                        // tasks. In sequential mode it leaves Execute as the raw exception and
                        // skips later items. In parallel mode, Parallel.For stops starting
                        // iterations and throws its own AggregateException, so the aggregate below
                        // is not reached.
                        if (!ContinueOnError)
                            throw;
                    }
                }
            };

            if (runSequentially)
            {
                for (int i = 0; i < subtaskScopes.Count; i++)
                    executeSubtask(i);
            }
            else
            {
                // Zero or negative becomes -1, which Parallel treats as no limit; for example, 4
                // allows at most four subtasks at once.
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = MaxDegreeOfParallelism > 0 ? MaxDegreeOfParallelism : -1 };
                Parallel.For(0, subtaskScopes.Count, options, executeSubtask);
            }

            // Reached with queued failures only when ContinueOnError lets every subtask finish;
            // two failing tasks give an aggregate of two exceptions.
            if (!exceptions.IsEmpty)
                throw new AggregateException(exceptions);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads what WriteXml wrote; each task is rebuilt as the type its element names.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Missing attributes fall back to 0 (unlimited parallelism) and false.
            MaxDegreeOfParallelism = XmlConvert.ToInt32(reader.GetAttribute(nameof(MaxDegreeOfParallelism)) ?? "0");
            ContinueOnError = XmlConvert.ToBoolean(reader.GetAttribute(nameof(ContinueOnError)) ?? "false");
            Tasks = new List<IExecutableTask>();

            // This must be read before ReadStartElement moves past the element, because a
            // self-closing container has no end tag to consume.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            // MoveToContent skips whitespace and comments, so the current node is either the next
            // child element or the container's end tag. ReadStartElement("Task") throws on any
            // other element name.
            while (reader.NodeType == XmlNodeType.Element)
            {
                string typeName = reader.GetAttribute("Type");
                // A null result from the resolver stops reading with an XmlException that names
                // the type.
                Type taskType = CommonTypes.TryResolve(typeName)
                    ?? throw new XmlException("Unknown task type " + typeName + ".");
                bool taskIsEmpty = reader.IsEmptyElement;
                reader.ReadStartElement("Task");
                // A self-closing Task element adds no task.
                if (!taskIsEmpty)
                {
                    reader.MoveToContent();
                    // The serializer consumes the task's own root element, leaving the enclosing
                    // Task end tag for ReadEndElement.
                    Tasks.Add((IExecutableTask)new XmlSerializer(taskType).Deserialize(reader));
                    reader.MoveToContent();
                    reader.ReadEndElement();
                }
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the settings as attributes and each task as a Task element naming its type.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString(nameof(MaxDegreeOfParallelism), XmlConvert.ToString(MaxDegreeOfParallelism));
            writer.WriteAttributeString(nameof(ContinueOnError), XmlConvert.ToString(ContinueOnError));
            // A null task list writes no Task elements, which ReadXml reads back as an empty list.
            foreach (IExecutableTask task in Tasks ?? new List<IExecutableTask>())
            {
                writer.WriteStartElement("Task");
                // ReadXml looks up this name to pick the serializer type.
                writer.WriteAttributeString("Type", task.GetType().AssemblyQualifiedName);
                new XmlSerializer(task.GetType()).Serialize(writer, task);
                writer.WriteEndElement();
            }
        }
    }
}
