/*
 * Groups several undo/redo actions into one step. Do runs the children in reverse order of
 * addition and collects their inverses in that order, so replaying the result reverses the
 * reversal. The command text either comes from the group's own command or is gathered from its
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using OBBEBEX.Sigma.ModelCore;

namespace GALDALOR.Commons.ModelCore
{
    public class CompositeUndoRedoAction : UndoRedoActionBase, IEnumerable<UndoRedoActionBase>
    {
        public CompositeUndoRedoAction(string command, Dictionary<string, object> oldVariableBindings = null) : base(command, oldVariableBindings)
        {
            // A non-empty command marks this group as the single command reported by GetCommands.
            // With a null or empty command, the children's commands are reported instead.
            OverrideCommand = !string.IsNullOrEmpty(command);
        }

        public bool OverrideCommand { get; private set; }

        private readonly Collection<UndoRedoActionBase> actions = new Collection<UndoRedoActionBase>();

        public void AddAction(UndoRedoActionBase action)
        {
            // Null actions are dropped, so every stored child can be run.
            if (action == null)
            {
                return;
            }
            actions.Add(action);
        }

        public void RemoveAction(UndoRedoActionBase action)
        {
            actions.Remove(action);
        }

        public void Clear()
        {
            actions.Clear();
        }

        public override UndoRedoActionBase Do(IScriptingService scriptingService)
        {
            // The children run last-added first, and ToList forces each child's Do to run here,
            // before the bindings below are set. For example, children A, B, C run as C, B, A and
            // give the inverses [C', B', A']; undoing that group runs A', B', C'.
            var inverseActions = this.actions
                .Where(a => a != null)
                .Reverse()
                .Select(action => action.Do(scriptingService))
                .ToList();

            // Unlike the single-change actions, the group binds its variables only after all
            // children have run.
            var oldVariablesBindings = scriptingService.BindVariables(this.OldVariableBindings);
            // The inverse group is built with the same command, so it gets the same
            // OverrideCommand value as this group.
            var compositeAction = new CompositeUndoRedoAction(this.Command, oldVariablesBindings);
            foreach (var inverseAction in inverseActions)
            {
                compositeAction.AddAction(inverseAction);
            }

            return compositeAction;
        }

        public override IEnumerable<string> GetCommands()
        {
            if (this.OverrideCommand)
            {
                if (!string.IsNullOrEmpty(this.Command))
                {
                    yield return this.Command;
                }
            }
            else
            {
                // Without an overriding command, the children's commands are yielded in the order
                // the children were added, with nested groups flattened recursively.
                foreach (var action in this.actions.Where(a => a != null))
                {
                    foreach (var a in action.GetCommands())
                    {
                        yield return a;
                    }
                }
            }
        }

        public IEnumerator<UndoRedoActionBase> GetEnumerator()
        {
            return this.actions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.actions.GetEnumerator();
        }

        public override string ToString()
        {
            // With a command, this gives the command and the child count, e.g. "Composite Save
            // (3)". Without one, it lists each child's text on its own line. The prefix is the
            // runtime type name with "UndoRedoAction" removed.
            var consumableCommands = this.Command != null ? $"{this.Command} ({this.actions.Count})" : string.Join("\r\n", this.actions);

            return this.GetType().Name.Replace("UndoRedoAction", string.Empty) + " " + consumableCommands;
        }
    }
}
