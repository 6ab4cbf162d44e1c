/*
 * Runs a function defined in script. Evaluate checks the argument count, binds each argument by
 * name into the supplied context, then runs whichever body was given at construction: an
 * IExpression or a parsed JavaScriptElement. A return statement in the body arrives as a
 * ReturnControlException, and its value becomes the result. After the body runs, any argument
 * value that changed in the context is written back into the caller's array.
 */
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// defined in script
	/// </summary>
	internal class ScriptFunction : IFunctionExpression
	{
		private List<FunctionArgument> _arguments;
		private ReadOnlyCollection<FunctionArgument> _readonlyArguments;
		private IExpression _body = null;
		private JavaScriptElement _bodyElement;

		public ScriptFunction(string name, IEnumerable<FunctionArgument> arguments, IExpression body)
		{
			Name = name;
			_arguments = new List<FunctionArgument>(arguments);
			_readonlyArguments = new ReadOnlyCollection<FunctionArgument>(_arguments);
			_body = body;
		}

		internal ScriptFunction(string name, IEnumerable<FunctionArgument> arguments, JavaScriptElement body)
		{
			Name = name;
			_arguments = new List<FunctionArgument>(arguments);
			_readonlyArguments = new ReadOnlyCollection<FunctionArgument>(_arguments);
			_bodyElement = body;
		}

		public string Name { get; internal set; }

		public IList<FunctionArgument> FunctionArguments
		{
			get { return _readonlyArguments; }
		}

		public object Evaluate(object[] arguments, IContext context)
		{
			if (arguments.Length != _arguments.Count)
			{
				// The location suffix is only added for element bodies, and it reports the stored
				// line number plus one.
				var location = _bodyElement == null ? "" : "See script at line # " + (_bodyElement.ElementLocation.LineNr + 1).ToString();
				var msg = string.Format("Script function {0} called with wrong number of arguments. {1}", Name, location);
				LogUtility.Error(msg);
				throw new ArgumentException(msg);
			}

			var returnValue = default(object);

			// prepare variables:
			var i = 0;
			foreach (var a in _arguments)
			{
				context.BindVariable(a.Name, arguments[i]);
				i++;
			}

			try
			{
				if (_body != null)
				{
					returnValue = _body.Evaluate(context);
				}
				else if (_bodyElement != null)
				{
					returnValue = _bodyElement.Evaluate(context, null);
				}
				else
				{
					LogUtility.Error(string.Format("Unable to evaluate function {0}. No function body is set. Function returns null by default", Name));
				}
			}
			catch (ReturnControlException ex)
			{
				// An undefined return value is mapped to JsUndefined.Value; any other value,
				// including null, is returned as is.
				if (ex.ReturnValue == UndefinedType.Instance)
				{
					returnValue = JsUndefined.Value;
				}
				else
				{
					returnValue = ex.ReturnValue;
				}
			}


			// Copy-back step: if argument x was passed 3 and the body set x to 4, arguments[i]
			// becomes 4, so the caller sees the new value in its own array. This step is skipped
			// when any exception other than a return escapes the body.
			i = 0;
			foreach (var a in _arguments)
			{
				if (!Equals(context.GetValue(a.Name), arguments[i]))
				{
					// bound value has been changed - pass on.
					arguments[i] = context.GetValue(a.Name);
				}
				i++;
			}

			return returnValue;
		}
	}
}
