/*
 * Builds and evaluates a 'new' expression for two grammar rules: 35, a type name followed by a
 * parenthesized argument list, and 37, a name element that may hold an array expression. The
 * constructor runs once at parse time and keeps the first ArgumentListElement, ArrayExpression or
 * MemberExpression it finds in the child tokens. Evaluate, ComputeType, EvaluateLiteral and
 * ToScript then read the rule id from Token again and branch on it. Evaluate creates the array or
 * object, ComputeType predicts its type against a given scope, and the two output methods write
 * the expression back as text.
 */
using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// A 'new' type of expression. Typically used for operations such es 'new Array(..)'
	/// </summary>
	public class NewInstanceExpression : BlockPrefixExpression
	{
		/// <summary>
		/// Scope captured at parse time; Evaluate binds type names against it, while ComputeType
		/// uses the scope passed to it.
		/// </summary>
		private IScope _scope;
		/// <summary>
		/// Set only for rule 35, and only when the argument token holds an ArgumentListElement;
		/// otherwise it stays null.
		/// </summary>
		private ArgumentListElement _arglistElement;
		private MemberExpression _memberExpression;
		/// <summary>
		/// When set, Evaluate and ComputeType take the array path and ignore _memberExpression.
		/// </summary>
		private ArrayExpression _arrayExpression;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="token">Token</param>
		/// <param name="scope">Scope</param>
		public NewInstanceExpression(Token token, IScope scope) : base(token)
		{
			_scope = scope;

			NonterminalToken nonterminal = token as NonterminalToken;

			JavaScriptElement arglist = null;
			switch (nonterminal.Rule.Id)
			{
				case 35: // <NewInstruction> ::= newkeyword identifier  '(' <ArgList> ')'
					// Token 2 is the argument list between the parentheses; a null user object
					// leaves _arglistElement null, so the target is created with no argument list.
					arglist = nonterminal.Tokens[2].UserObject as JavaScriptElement;
					if (arglist == null)
						break;

					List<ScriptElement> listElements = new List<ScriptElement>();
					arglist.FindElements(listElements, (e) => e is ArgumentListElement, false);
					if (listElements.Count > 0)
						_arglistElement = listElements[0] as ArgumentListElement;
					break;

				case 37: // <NewInstruction> ::= newkeyword 'id[]'
					// Token 1 holds the name; an array expression inside it wins, otherwise the
					// first MemberExpression is stored.
					JavaScriptElement nameElement = nonterminal.Tokens[1].UserObject as JavaScriptElement;

					// Ignore any array expression for now
					List<ScriptElement> arrList = new List<ScriptElement>();
					nameElement.FindElements(arrList, (e) => e is ArrayExpression, false);
					if (arrList.Count > 0)
					{
						_arrayExpression = arrList[0] as ArrayExpression;
						break;
					}

					// Member expression for now
					nameElement.FindElements(arrList, ( e) => e is MemberExpression, false);
					_memberExpression = arrList[0] as MemberExpression;
					break;
			}
		}

		/// <summary>
		/// Evaluate target expression
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated value</returns>
		public override object Evaluate(IContext context, object input)
		{
			object o = null;
			NonterminalToken nonterminal = Token as NonterminalToken;
			switch (nonterminal.Rule.Id)
			{
				case 35:
				case 37:
					// Both rules share one path: the array branch when the constructor found an
					// ArrayExpression, the type branch otherwise.
					if (_arrayExpression != null)
					{
						string arrayTypeName = _arrayExpression.Member.Expression;
						Type type = _scope.TryBindType(arrayTypeName);
						ArgumentListElement arglist = _arrayExpression.ArgumentList;
						// The number of arguments sets the rank of the array, not the length of
						// one dimension.
						int dimension = arglist.NumberOfArguments;
						Type arrayType = null;

						// Rank 1 uses MakeArrayType() to get a single-dimension zero-based type
						// such as int[]; MakeArrayType(1) would give a multidimensional rank-1
						// type instead. Two arguments give a type such as int[,].
						if (dimension == 1)
							arrayType = type.MakeArrayType();
						else if (dimension > 1)
							arrayType = type.MakeArrayType(dimension);
						else
						{
							// Zero arguments cannot form an array type, so this is reported as a
							// script error with its position.
							string errmsg = string.Format("Parsing error: Array expression {0} must have dimension >=1. Line {1} column {2}", Expression, LineNo, ColumnNo);
							LogUtility.Error(errmsg);
							throw new ScriptException(errmsg, LineNo, ColumnNo);
						}

						ArgumentList argumentList = arglist.Evaluate(context, null) as ArgumentList;
						// Example: arguments evaluating to 3 and 4 give rank 2, so the constructor
						// (Int32, Int32) is looked up and invoked with {3, 4}, creating a 3 by 4
						// array.
						Type[] argTypes = new Type[dimension];
						for (int i = 0; i < dimension; i++)
							argTypes[i] = typeof(System.Int32);

						// Get constructor with ints for each dimensions
						ConstructorInfo constructor = arrayType.GetConstructor(argTypes);
						if (constructor != null)
							o = constructor.Invoke(argumentList.ArgumentValues.ToArray());
						else
						{
							string errmsg = "Unable to find constructor of array type {0} in new instance expression {1}. Line {2}, column {3}";
							string expression = string.Format(errmsg, _arrayExpression.Expression, Expression, LineNo, ColumnNo);
							LogUtility.Error(expression);

							throw new ScriptException(expression, LineNo, ColumnNo);
						}
					}
					else
					{
						// Typename must be part of namespace
						JavaScriptElement typeName = nonterminal.Tokens[1].UserObject as JavaScriptElement;
						// The name token evaluates to a ScriptType when it binds; a
						// ScriptException from it may instead mean a generic type name.
						ScriptType targetType = null;
						try
						{
							targetType = typeName.Evaluate(context, null) as ScriptType;
						}
						catch (ScriptException)
						{
							// Try generic type
							if (_arglistElement != null)
							{
								ArgumentList arglist = _arglistElement.Evaluate(context, null) as ArgumentList;
								if (arglist.ArgumentValues.All(a => a.GetType() == typeof(CLRType)) == true)
								{
									Type[] typeArgs = arglist.ArgumentValues.Select(arg => (arg as CLRType).Type).ToArray();
									Type type = Scope.TryBindGenericType(_scope, typeName.Expression, typeArgs);
									if (type != null)
									{
										o = new CLRType(type);
										break;
									}
								}
							}
							else
								throw;
						}

						// Also reached when the generic retry did not bind, since targetType then
						// stays null.
						if (targetType == null)
						{
							string msgfmt = "Unable to bind target type {0} in new instance expression {1}. Are you missing a namespace declaration? Line {2}, column {3}";
							string msg = string.Format(msgfmt, typeName.Expression, Expression, LineNo, ColumnNo);
							LogUtility.Error(msg);
							throw new ScriptException(msg, LineNo, ColumnNo);
						}

						// Creating the instance and matching the arguments are left to the
						// ScriptType.
						o = targetType.CreateInstance(context, _arglistElement, this);
					}
					break;

				// Any other rule id means the element was built from a token this class does not
				// handle.
				default:
					string errormsg = "Unknown parsing rule. Unable to evaluate expression " + Expression;
					LogUtility.Error(errormsg);
					throw new System.Exception(errormsg);
			}
			return o;
		}
		
		/// <summary>
		/// Compute type of result
		/// </summary>
		/// <returns>Type</returns>
		public override Type ComputeType(IScope scope, Type inputType)
		{
			Type type = null;
			NonterminalToken nonterminal = Token as NonterminalToken;
			switch (nonterminal.Rule.Id)
			{
				case 35: // <NewInstruction> ::= newkeyword identifier  '(' <ArgList> ')'
					// For rule 35 the result type comes from the member expression in token 1, not
					// from the argument list.
					MemberExpression memberExpr = nonterminal.Tokens[1].UserObject as MemberExpression;
					type = (memberExpr.MemberType(scope).TypeSystemType as Type);
					break;

				case 37: // <NewInstruction> ::= newkeyword 'id[]'
					if (_arrayExpression != null)
					{
						string arrayTypeName = _arrayExpression.Member.Expression;
						// Same rank rule as Evaluate, but the type is bound through the scope
						// passed in rather than the captured one.
						Type arrayRankType = Scope.TryBindType(scope, arrayTypeName);
						int specifiedRank = _arrayExpression.ArgumentList.NumberOfArguments;
						if (specifiedRank == 1)
							type = arrayRankType.MakeArrayType();
						else if (specifiedRank > 1)
							type = arrayRankType.MakeArrayType(specifiedRank);
						else
						{
							string errmsg = string.Format("Parsing error: Array expression {0} must have dimension >=1. Line {1} column {2}", Expression, LineNo, ColumnNo);
							LogUtility.Error(errmsg);
							throw new ScriptException(errmsg, LineNo, ColumnNo);
						}
					}
					else
					{
						JavaScriptElement typeName = nonterminal.Tokens[1].UserObject as JavaScriptElement;
						// Unlike Evaluate, no generic retry is done here.
						type = Scope.TryBindType(scope, typeName.Expression);
					}
					break;

				default:
					string errormsg = "Unknown parsing rule. Unable to evaluate expression " + Expression;
					LogUtility.Error(errormsg);
					throw new System.Exception(errormsg);
			}

			return type;
		}
		
		/// <summary>
		/// Evaluate to literal
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Output string</param>
		public override void EvaluateLiteral(IContext context, ref StringBuilder input)
		{
			NonterminalToken nonterminal = Token as NonterminalToken;

			// The spaces on both sides keep 'new' apart from the text before it and from the type
			// name after it.
			input.Append(" new ");
			switch (nonterminal.Rule.Id)
			{
				// Rule 35 writes the type name and then the argument token; rule 37 writes only
				// the name token, which contains any array part.
				case 35:
					(nonterminal.Tokens[1].UserObject as JavaScriptElement).EvaluateLiteral(context, ref input);
					(nonterminal.Tokens[2].UserObject as JavaScriptElement).EvaluateLiteral(context, ref input);
					break;
				case 37:
					(nonterminal.Tokens[1].UserObject as JavaScriptElement).EvaluateLiteral(context, ref input);
					break;
			}
		}

		/// <summary>
		/// Output new instance expression to script builder
		/// </summary>
		/// <param name="scriptBuilder">Script builder</param>
		public override void ToScript(ScriptBuilder scriptBuilder)
		{
			NonterminalToken nonterminal = Token as NonterminalToken;

			scriptBuilder.Append(" new ");
			// Same output as EvaluateLiteral but through GetSubElement; any other rule id writes
			// only ' new '.
			switch (nonterminal.Rule.Id)
			{
				case 35:
					GetSubElement(1).ToScript(scriptBuilder);
					GetSubElement(2).ToScript(scriptBuilder);
					break;
				case 37:
					GetSubElement(1).ToScript(scriptBuilder);
					break;
			}
		}
		
		#region Private

		/// <summary>
		/// Return constructor matching the argument list
		/// </summary>
		/// <param name="targetType">Target type</param>
		/// <param name="arlistElement">Argument list</param>
		/// <param name="scope">Scope</param>
		/// <param name="argumentTypes">Out list of matching argument types</param>
		/// <returns>Matching constructor</returns>
		private ConstructorInfo _GetConstructorInfo(Type targetType, ArgumentListElement arlistElement, IScope scope, out Type[] argumentTypes)
		{
			// Collects the static argument types from the scope and asks reflection for a
			// constructor with exactly those parameter types. A null argument list means the
			// parameterless constructor, and null comes back when no exact match exists.
			List<Type> arglisttypes = new List<Type>();
			if (arlistElement != null)
			{
				arlistElement.GetTypeList(scope, null, arglisttypes);
				argumentTypes = arglisttypes.ToArray();
			}
			else
				argumentTypes = new Type[0];

			ConstructorInfo ctor = targetType.GetConstructor(argumentTypes);
			return ctor;
		}

		#endregion
	}
}
