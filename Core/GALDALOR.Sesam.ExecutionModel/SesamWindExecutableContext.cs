using GALDALOR.Sesam.Commons.ExecutionModel;

namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    /// The context of a wind step that runs in the program itself, with the message it leaves when done.
    /// </summary>
    public class SesamWindExecutableContext : SesamExecutableContext
    {
        public string CompletionMessage { get; set; }
    }
}
