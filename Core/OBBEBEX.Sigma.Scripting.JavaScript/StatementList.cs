using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections.Generic;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// List of statements
	/// </summary>
	public class StatementList : JavaScriptElement
	{
		private List<JavaScriptElement> _statements;
		private object _listCreationLock = new object();

		/// <summary>
		///  Create instruction list token
		/// </summary>
		/// <param name="token">Parser token</param>
		public StatementList(Token token) : base(token)
		{
			// The count assumes a left-recursive tree whose tails are single statements. For
			// example, a nested head count of 2 plus one tail gives 3.
			if (Head is StatementList)
				NumberOfStatements = ((Head as StatementList).NumberOfStatements + 1);
			else if (Head != null)
				NumberOfStatements = 2;
			else
				NumberOfStatements = 1;
		}

		/// <summary>
		/// Evaluate statemnt list
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated value</returns>
		public override object Evaluate(IContext context, object input)
		{
			object o = input;
			if (Token is NonterminalToken)
			{
				// The flattened list is built lazily and kept for reuse, so changes made to the
				// tree afterwards are not picked up.
				_FlattenStatementsTree();

				foreach (var element in _statements)
				{
					// Cancellation is only checked between statements; a statement that is already
					// running is not interrupted.
					if (context is JavaScriptExecutionContext && (context as JavaScriptExecutionContext).IsCanceled == true)
						break;

					IContextCallback callback = context as IContextCallback;
					// A before-callback returning false skips the statement, and that skipped
					// statement leaves both the result and the input unchanged.
					if (callback == null || callback.BeforeStatementExecute == null || callback.BeforeStatementExecute(element.Expression, element.LineNo) == true)
					{
						try
						{
							o = element.Evaluate(context, input);

							if (callback != null && callback.OnStatementExecuted != null && callback.OnStatementExecuted(element.Expression, element.LineNo, null) == false)
								break;
						}
						catch (Exception x)
						{
							// A callback returning true swallows the error and moves on with the
							// previous input. This includes a ReturnControlException, which then
							// no longer ends the function.
							if (callback != null && callback.OnStatementExecuted != null && callback.OnStatementExecuted(element.Expression, element.LineNo, x) == true)
								continue;

							throw;
						}

						// Only assign result objects..
						input = o; // Makes the result of this the input to the next
					}
				}
			}
			return o;
		}

		/// <summary>
		/// Output script to script builder
		/// </summary>
		/// <param name="scriptBuilder">Script builder</param>
		public override void ToScript(ScriptBuilder scriptBuilder)
		{
			_FlattenStatementsTree();
			foreach (var element in _statements)
			{
				element.ToScript(scriptBuilder);
			}
		}

		/// <summary>
		/// Get head element
		/// </summary>
		public JavaScriptElement Head { get { return (Token as NonterminalToken).Tokens[0].UserObject as JavaScriptElement; } }

		/// <summary>
		/// Get tail element
		/// </summary>
		public JavaScriptElement Tail { get { return (Token as NonterminalToken).Tokens[1].UserObject as JavaScriptElement; } }

		/// <summary>
		/// Number of statements in list
		/// </summary>
		public int NumberOfStatements { get; private set; }

		/// <summary>
		/// Flatten statement tree into a simple list of elements
		/// </summary>
		private void _FlattenStatementsTree()
		{
			// The lock makes sure concurrent callers build the list only once.
			lock(_listCreationLock)
			{
				if (_statements == null)
				{
					_statements = new List<JavaScriptElement>();
					StatementList tree = this;
					while (tree != null)
					{
						// Walking from the tail toward the head while inserting at index 0
						// restores the source order. A head that is not a StatementList is the
						// first statement.
						if (tree.Tail.IsEmpty == false)
							_statements.Insert(0, tree.Tail);

						if (tree.Head is StatementList)
							tree = tree.Head as StatementList;
						else if (tree.Head != null)
						{
							_statements.Insert(0, tree.Head);
							tree = null;
						}
						else
							tree = null;
					}
				}
			}
		}
	}
}
