// Missing own code of namespace MELVENIX.One.Workflow.CommandModel.Tasks (no part holds it), written from its
// callers (083 SimaCmdArgBuilder, 014 PythonScript).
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
