// A file a task reads; used by SimaCmdArgBuilder and PythonScript.
namespace MELVENIX.One.Workflow.CommandModel.Tasks
{
    /// <summary>
    /// A file a task reads: its name, its folder, and whether that folder is under the job's shared folder.
    /// </summary>
    public class FileSpecification
    {
        public string Directory { get; set; }

        public string Filename { get; set; }

        public bool SharedFolder { get; set; }
    }
}
