/*
 * Runs script text against the current workspace inside a model transaction, turning script
 * failures into journal entries or traced exceptions instead of letting them propagate.
 * ExecuteScriptFromFile reads a file and runs it through RunScript, with the file's folder as the
 * startup directory, then validates the workspace. RunScript opens the transaction. TryRunScript
 * executes the text with a per-statement callback that records Reference assignments in undo
 * history and lets a statement that would create an existing concept reuse it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    public class WorkspaceScriptExecutor: IWorkspaceScriptExecutor
    {
        private readonly IScriptingService scriptingService;
        private readonly OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService;
        private readonly IChangeNotificationService changeNotificationService;
        private readonly IJournalService journalService;
        private readonly IUndoRedoService undoRedoService;
        private readonly IRenderingService renderingService;

        public WorkspaceScriptExecutor(IScriptingService scriptingService,
                                       OBBEBEX.Sigma.ApplicationCore.IExceptionService exceptionService,
                                       IChangeNotificationService changeNotificationService,
                                       IJournalService journalService,
                                       IUndoRedoService undoRedoService,IRenderingService renderingService)
        {
            this.scriptingService = scriptingService;
            this.exceptionService = exceptionService;
            this.changeNotificationService = changeNotificationService;
            this.journalService = journalService;
            this.undoRedoService = undoRedoService;
            this.renderingService = renderingService;
        }

        /// <summary>
        /// Checks the path, the file's existence and that the workspace is scriptable before
        /// anything runs. A run that fails with a ScriptException is still completed in the
        /// transaction, because CompleteTransactionOnException is set.
        /// </summary>
        public void ExecuteScriptFromFile(IWorkspaceService workspaceService, string filePath, bool undoTransaction = true)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            if (!File.Exists(filePath))
            {
                throw new InvalidOperationException(filePath + " doesn't exist.");
            }

            var bigCommand = File.ReadAllText(filePath);
            if (!(workspaceService.GetCurrentWorkspace() is IScriptableObject))
            {
                throw new InvalidOperationException("Current workspace is not scriptable.");
            }

            try
            {
                using (new WorkspaceService.SettingStartupDirectoryScope(workspaceService.GetCurrentWorkspace(), Path.GetDirectoryName(filePath)))
                {
                    RunScript(bigCommand, new ScriptExecutionOptions { SupportUndo = undoTransaction, CompleteTransactionOnException = true });
                }
            }
            finally
            {
                // Placed in the finally block so that every ValidatableObject in the workspace is
                // revalidated even when running the script throws.
                foreach (var validatableObject in workspaceService.GetCurrentWorkspace().GetDescendants().OfType<ValidatableObject>())
                {
                    validatableObject.Validate();
                }
            }
        }

        public object RunScript(string commands, ScriptExecutionOptions options)
        {
            // Undo support reaches the transaction only when SupportUndo is set. The transaction
            // is completed on success, and on a ScriptException only when
            // CompleteTransactionOnException is set; other exceptions leave it uncompleted. Any
            // failure returns null.
            using (var transaction = new ModelTransaction(options.SupportUndo ? undoRedoService : null, changeNotificationService as IChangeNotificationServiceControl, renderingService))
            {
                object result;
                if (TryRunScript(commands, out result))
                {
                    transaction.Complete();
                    return result;
                }

                var scriptException = result as ScriptException;
                
                if (scriptException != null)
                {
                    if (options.CompleteTransactionOnException)
                    {
                        transaction.Complete();
                    }
                }

                return null;
            }


        }

        public void LogScriptReference(string statement)
        {
            // Matches statements such as beam1 = Reference("Model/Beam1") and captures the
            // variable name and the quoted text. The rebuilt statement beam1 =
            // Reference("Model/Beam1"); is added to undo history with normalized spacing.
            Regex referenceCheck = new Regex(@"([\w$_]+)\s*=\s*Reference\s*\(\s*""(.*)""\s*\)");

            Match m = referenceCheck.Match(statement);
            if (!m.Success)
            {
                return;
            }

            var referenceStatement = m.Groups[1].Value + " = Reference(\"" + m.Groups[2].Value + "\");";
            undoRedoService.AddUndoRedoAction(new CompositeUndoRedoAction(referenceStatement));
        }

        /// <summary>
        /// Does not throw. ScriptException messages, flattened from any nested ones, go to the
        /// journal, and other exceptions go to the exception service. The exception itself comes
        /// back as result, together with false.
        /// </summary>
        private bool TryRunScript(string commands, out object result)
        {
            try
            {
                result = scriptingService.Execute(commands, null,
                          ((statement, lineNumber, ex) =>
                          {
                              LogScriptReference(statement);
                              return HandleScriptStatementExecution(this.scriptingService, this.changeNotificationService, statement, lineNumber, ex);
                          }));
                return true;
            }
            catch (ScriptException ex)
            {
                foreach (var logException in ex.Flatten())
                {
                    journalService.AppendComment(logException.Message);
                }
                result = ex;
            }
            catch (Exception ex)
            {
                this.exceptionService.Trace(ex);
                result = ex;
            }
            return false;
        }

        private static bool HandleScriptStatementExecution(IScriptingService scriptingService, IChangeNotificationService changeNotificationService, string statement, int lineNumber, Exception exception)
        {
            if (exception == null)
            {
                return true;
            }

            // Returns true for a successful statement. A failure is accepted only when its base
            // exception is ConceptExistsException and a concept of that name exists under the
            // exception's parent; in that case, the script variable is bound to that concept.
            if (!(exception.GetBaseException() is ConceptExistsException ex))
            {
                return false;
            }

            // Get the existing concept with the same name
            var conceptName = ex.ConceptName;
            var existingObject = ex.Parent.Find(c => c.Name == conceptName);
            if (existingObject == null)
            {
                return false;
            }

            // Assign the existing object to the variable
            scriptingService.BindVariable(conceptName, existingObject);

            return true;
        }

    }
}
