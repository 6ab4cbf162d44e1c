using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using OBBEBEX.One.Scripting.JavaScript.ExpressionParsing.JavaScriptParser.Elements;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// Primary expression is e.g. a variable name
	/// </summary>
	public class PrimaryExpression : JavaScriptElement
	{
		private VarElement _var;
		private IScope _scope;
		private string _typeName;
		private bool _hasType;
		private Type _type;
		private JavaScriptExpression.ScriptOptions _options;
		/// <summary>
		/// The split allows at most two parts, so in "v:A:B" the variable is "v" and the type name
		/// is "A:B".
		/// </summary>
		private static char[] _separators = new char[] { ':' };

		/// <summary>
		/// Create primary expression element
		/// </summary>
		/// <param name="token">Token</param>
		/// <param name="options">Script options</param>
		/// <param name="scope">Scope</param>
		public PrimaryExpression(Token token, JavaScriptExpression.ScriptOptions options, IScope scope) : base(token)
		{
			_options = options;
			Attributes = ParameterAttributes.In;
			_scope = scope;

			// A temporary element is created only to read the token's source text for the split.
			JavaScriptElement element = new JavaScriptElement(token);
			string[] parts = element.Expression.Split(_separators, 2);
			_var = new VarElement(token, parts[0]);
			if (parts.Length == 2)
			{
				_hasType = true;
				_typeName = parts[1];
			}
		}

		/// <summary>
		/// Get parameter attributes
		/// </summary>
		public ParameterAttributes Attributes { get; set; }

		/// <summary>
		/// Get variable
		/// </summary>
		public VarElement Variable { get { return _var; } }

		/// <summary>
		/// Get or set flag indicating if we allow assigning this variable if not declared previously
		/// </summary>
		public bool AllowImplicitVariableAssignement { get; set; }

		/// <summary>
		/// True if the variable has a type associated
		/// </summary>
		public bool IsTyped { get { return _hasType; } }

		/// <summary>
		/// The type name 
		/// </summary>
		public string TypeName { get { return _typeName; } }

		/// <summary>
		/// Try to bind scope hosted type to this symbol.
		/// </summary>
		/// <param name="scope">The running scope</param>
		private void _TryBindType(IScope scope)
		{
			// The bound type is cached on first success; a failed binding is retried on every
			// call, since null is not cached.
			if (_type == null)
				_type = Scope.TryBindType(scope, _var.VarName);
		}
     		
		/// <summary>
		/// Evaluate expression
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated value</returns>
		public override object Evaluate(IContext context, object input)
		{
			object o = null;
			
			// See if variable is in context and evaluate
			string identifier = _var.VarName;

			// Check if we have a variable
			if (context.HasVariable(identifier) == true)
			{
				o = _var.Evaluate(context, input);
				return o;
			}


			// Must be a type name or external reference
			bool typeFound = false;

			// Check scope provided host type first
			this._TryBindType(_scope);
			if (_type != null)
			{
				o = new CLRType(_type, _options);
				typeFound = true;
			}
			// Check Host provided types
			else if (_scope.TypeSystemHost != null)
			{
				IDynamicType type = _scope.TypeSystemHost.FindType(identifier);
				if (type != null)
				{
					o = new DynamicType(type);
					typeFound = true;
				}
			}
			
			// Check for object variable
			if (typeFound == false)
			{
				// Stop if no member with the given identifier exist on the object
				object target = context.GetValue("this");
				if (target == null || target.GetType().GetMember(identifier).Length == 0)
				{
					string msg = string.Format("Unable to complete execution of the script because variable or symbol '{0}' used in line {1} of the script can not be found. This may be caused by the script using a variable that has not been initialized.", identifier, LineNo);
					LogUtility.Error(msg);
					throw new ScriptException(msg, LineNo, ColumnNo);
				}
			}

			return o;
		}
		
		/// <summary>
		/// Assign expression to this variable
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Assigned expression input</param>
		public override void Assign(IContext context, object input)
		{
			// When implicit assignment is off, a variable must already exist in the context before
			// it can be assigned; otherwise assignment creates it through the VarElement.
			if (AllowImplicitVariableAssignement == false)
			{
				if (context.HasVariable(_var.VarName) == false)
				{
					string errormsg = string.Format("Variable {0} in line {1} cannot be assigned without declaring it explicitly as 'var' first. Implicit assignment is not allowed", _var.VarName, LineNo);
					LogUtility.Error(errormsg);
					throw new ScriptException(errormsg);
				}
			}

			_var.Assign(context, input);
		}

		/// <summary>
		/// Evaluate literal representation of this expression
		/// </summary>
		/// <param name="context"></param>
		/// <param name="input">Input expression</param>
		public override void EvaluateLiteral(IContext context, ref StringBuilder input)
		{
			input.Append(_var.VarName);
		}

		/// <summary>
		/// Output script to script builder
		/// </summary>
		/// <param name="scriptBuilder">Script builder</param>
		public override void ToScript(ScriptBuilder scriptBuilder)
		{
			// Typed variables are written out with their full source text so that the ":type"
			// suffix is kept.
			if (_hasType == false)
				scriptBuilder.Append(_var.VarName);
			else
				base.ToScript(scriptBuilder);
		}

		/// <summary>
		/// Collect variables used in this expression
		/// </summary>
		/// <param name="variableList">List of variables</param>
		public override void CollectVariables(IList<string> variableList)
		{
			// A name that bound to a type is not reported as a variable; this depends on an
			// earlier Evaluate having set _type.
			if (_type == null && _var.VarName != "")
				variableList.Add(_var.VarName);
		}

		/// <summary>
		/// Compute type of expression
		/// </summary>
		/// <param name="scope">Scope</param>
		/// <param name="inputType">Input type</param>
		/// <returns>Type</returns>
		public override Type ComputeType(IScope scope, Type inputType)
		{
			Type type = null;
			// The lookup order is local or out variable, then parameter, then field; the first
			// match wins.
			if (scope.TypedVariableList.HasVariable(_var.VarName) == true) // Made as local variable OR 'Out' parameter
			{
				type = scope.TypedVariableList.TypeOfVariable(_var.VarName);
			}
			else if (scope.HasParameter(_var.VarName) == true)
			{
				int index = scope.IndexOfParameter(_var.VarName);
				Type param = scope.Parameters[index].ParamType;
				// For an out parameter passed by reference, reference types are unwrapped to their
				// element type, while value types keep their by-ref type.
				if (scope.Parameters[index].ParamAttributes == System.Reflection.ParameterAttributes.Out && param.IsByRef == true)
				{
					Type paramindirect = param.GetElementType();
					if (paramindirect.GetTypeInfo().IsValueType == false)
						type = paramindirect;
					else
						type = param;
				}
				else
					type = param;
			}
			else if (scope.TypedFieldsList.ContainsKey(_var.VarName) == true)
			{
				int index = scope.TypedFieldsList.IndexOfKey(_var.VarName);
				type = scope.TypedFieldsList.GetByIndex(index) as Type;
			}
			return type;
        }
	}
}
