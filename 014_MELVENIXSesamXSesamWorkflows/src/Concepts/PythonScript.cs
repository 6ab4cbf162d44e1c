/*
 * Defines a workflow concept that runs a Python script, either from a file or as inline text,
 * through a command rather than through an execution model. The Execute action is registered once
 * in the static constructor. GetCommand then builds a PythonCommand from the stored script path,
 * the arguments and the inline script, and runs it in the concept's physical path. The script path
 * is stored relative to the workspace startup directory by the ScriptFile setter, and GetCommand
 * resolves it back to an absolute directory. GetExecutionModel and GetCommandInput both return
 * null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.One.Workflow.CommandModel.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using PropertyTools.DataAnnotations;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{    

    [DisableConcept]
    [ExecutionRequiresLicence("WIND")]
    [RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
    public class PythonScript : ExecutableConcept, IExecutableByCommand
    {
        private string scriptFile;
        private string arguments;
        private string inlineScript;

        private bool isCheckedInWorkflow;

        /// <summary>
        /// Runs once per type, so the Execute action is bound to ExecuteAsync and CanExecute for
        /// every instance before any is created.
        /// </summary>
        static PythonScript()
        {
            ConceptAction.Register<PythonScript>(
                LocalizationKeys.Execute, 
                x => x.ExecuteAsync(), 
                x => x.CanExecute(), 
                true,
                null,
                true);
        }

        public PythonScript()
        {

        }

        public PythonScript(CompositeConcept parent, string name) :
            base(parent, name)
        {
        }

        [DataMember]
        [InputFilePath(null, "All files|*.py")]
        [Scriptable(true)]
        public string ScriptFile
        {
            get => scriptFile; 
            // When the workspace exists and has a startup directory, the incoming path is passed
            // through GetRelativePath against it before storing. Otherwise the value is stored
            // exactly as given.
            set
            {
                string val = value;
                string? startupPath = this.GetWorkspace()?.StartupDirectory;

                if (!string.IsNullOrEmpty(startupPath))
                {
                    val = this.GetRelativePath(value, startupPath);
                }

                this.SetValue(ref scriptFile, val);
            }
        }

        public IExecutableCommand GetCommand()
        {
            FileSpecification? fileSpecification = null;
            string? startupPath = this.GetWorkspace().StartupDirectory;

            // With no script file, the specification stays null, and the command carries only the
            // arguments and the inline script.
            if (!string.IsNullOrEmpty(ScriptFile))
            {
                // Splits the stored path into its directory and file name. The directory is then
                // made absolute against the startup directory, which reverses the conversion done
                // in the ScriptFile setter.
                string? dir = System.IO.Path.GetDirectoryName(ScriptFile);
                string? filename = System.IO.Path.GetFileName(ScriptFile);

                fileSpecification = new FileSpecification
                {
                    Directory = GALDALOR.Sesam.Commons.ConceptCore.PathUtilities.GetAbsolutePath(startupPath, dir),
                    Filename = filename,
                    SharedFolder = false
                };
            }

            // The working directory is the concept's own physical path, not the script's
            // directory, so relative paths used inside the script resolve from there.
            return new PythonCommand
            {
                Arguments = this.Arguments,
                InlineScript = GetInlineScript(this.InlineScript),
                ScriptFileSpecification = fileSpecification,
                WorkingDirectory = GetPhysicalPath()
            };
        }

        /// <summary>
        /// No command specification is returned; the command is provided by GetCommand.
        /// </summary>
        /// <returns></returns>
        public object GetCommandInput()
        {
            return null;
        }

        protected override void UpdateCore(CancellationToken ct)
        {
            //Nothing to do        
        }

        /// <summary>
        /// Both out values are set to null, so the command from GetCommand is what carries the
        /// work.
        /// </summary>
        protected override void GetExecutionModel([UnscopedRef] out IExecutableTask task, [UnscopedRef] out object context, bool throwException = true)
        {
            task = null;
            context = null;
        }

        public enum LocalizationKeys
        {
            Execute
        }

        #region Members
        /// <summary>
        /// Returns an empty string for null or empty input, so the command never receives a null
        /// inline script.
        /// </summary>
        private string GetInlineScript(string script)
        {
            if (string.IsNullOrEmpty(script))
                return string.Empty;

            char doubleQuoteChar = '\"';
            char singleQuoteChar = '\'';

            // Turns every double quote into a single quote, for example print("hi") becomes
            // print('hi').
            return script.Replace(doubleQuoteChar, singleQuoteChar) ?? "";
        }               

        /// <summary>
        /// Arguments passed to the Python script.
        /// </summary>
        [DataMember]
        [Scriptable(true)]
        public string Arguments
        {
            get => arguments; set => SetValue(ref arguments, value);
        }

        [DataMember]
        [FillTab]
        [Scriptable(true)]
        public string InlineScript
        {
            get => inlineScript; set => SetValue(ref inlineScript, value);
        }

        [DataMember]
        [Scriptable(true)]
        public bool IsCheckedInWorkflow
        {
            get => isCheckedInWorkflow;
            set
            {
                SetValue(ref isCheckedInWorkflow, value, PropertyChangedFlags.None);
            }
        }

        #endregion

    }
}
