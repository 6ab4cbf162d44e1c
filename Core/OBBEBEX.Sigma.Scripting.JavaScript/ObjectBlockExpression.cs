using com.calitha.goldparser;
using OBBEBEX.Sigma.Scripting.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// Element for a C# allocation block type of expression
	/// </summary>
	public class ObjectBlockExpression : JavaScriptElement
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="token">Block token</param>
		public ObjectBlockExpression(Token token) : base(token)
		{
		}

		#region Public

		/// <summary>
		/// Evaluate block
		/// </summary>
		/// <param name="context">Context</param>
		/// <param name="input">Input object</param>
		/// <returns>Evaluated value</returns>
		public override object Evaluate(IContext context, object input)
		{
			object o = null;
			NonterminalToken nonterminal = Token as NonterminalToken;
			JavaScriptElement instructionElement = null;
			JavaScriptElement blockElement = null;
			bool isArrayBlock = false;

			// Rules 47 and 49 take the block from token 1, while rule 200 uses tokens 2 and 4
			// because of the leading <Expression> '.'. Any other rule leaves both elements null.
			switch (nonterminal.Rule.Id)
			{
				// Array-alike type
				case 47: // <ObjectBlockInstruction> ::= <NewInstruction> LeftArrow '[' <Block> ']'
					isArrayBlock = true;
					instructionElement = nonterminal.Tokens[0].UserObject as JavaScriptElement;
					blockElement = nonterminal.Tokens[1].UserObject as JavaScriptElement;
					break;

				// Other types of object
				case 49: // <ObjectBlockInstruction> ::= <NewInstruction> Arrow '{' <Block> '}'
					instructionElement = nonterminal.Tokens[0].UserObject as JavaScriptElement;
					blockElement = nonterminal.Tokens[1].UserObject as JavaScriptElement;
					break;

				case 200: // <Expression> ::= <Expression> '.' <NewInstruction> Arrow '{' <Block> '}'
					instructionElement = nonterminal.Tokens[2].UserObject as JavaScriptElement;
					blockElement = nonterminal.Tokens[4].UserObject as JavaScriptElement;
					break;
			}

			// Evaluate allocation element
			object target = instructionElement.Evaluate(context, input);
			if (target != null)
			{
				if (target is Type)
				{
					// A bare Type is instantiated through its public parameterless constructor; a
					// type without one fails at this point.
					target = (target as Type).GetConstructor(new Type[] { }).Invoke(new object[] { });
				}
				else if (target is ScriptType)
				{
					target = (target as ScriptType).CreateInstance(context, this);
				}

				// Create derived context so that fields of object take precedence over containing context fields
				IContext blockContext = null;
				// A derived context is preferred; the code falls back to New, and then to an
				// ObjectContext, so blockContext is never null after this.
				if (context is IContextDerivation)
				{
					IContextDerivation contextDerivation = context as IContextDerivation;
					blockContext = contextDerivation.GetDerivedContext(target);
					if (blockContext == null)
						blockContext = contextDerivation.New(target);
				}

				if (blockContext == null)
					blockContext = new ObjectContext(target, context);

				// The Before and After hooks bracket both block evaluation and the list filling,
				// so AfterEvaluateBlock sees the filled target.
				IBlockObject blockObject = target as IBlockObject;
				if (blockObject != null)
					blockObject.BeforeEvaluateBlock(blockContext, this);

				// Default block evaluation is to eval value expression
				object v = null;
				if (target is IBlockExecution)
					v = (target as IBlockExecution).EvaluateBlock(blockElement, blockContext);
				else
					v = blockElement.Evaluate(blockContext, null);
				
				// Default behavior is to add value to list if object implements add method
				if (isArrayBlock == true)
				{
					if (target is IEnumerable || target is IList) 
					{
						IEnumerable<object> valuelist = v as IEnumerable<object>;
						// A single non-enumerable result is wrapped so that a block with one value
						// adds one item. A string result counts as IEnumerable<char>, not
						// IEnumerable<object>, so it is wrapped as one item.
						if (valuelist == null)
							valuelist = new List<object> { v };

						// Array type has IList; being of fixed size, it takes the values by
						// index from its start, where other lists add them.
						if (target is IList)
						{
							var list = target as IList;
							int index = 0;
							foreach (var item in valuelist)
								if (list.IsFixedSize)
									list[index++] = item;
								else
									list.Add(item);
						}
						else
						{
							// I do not really know how we can do this more generically, 
							// however for now it has to work for generic type <IEnumerable> with 
							// actual type List<>. Reflection on List<> no longer provides a reflected 
							// 'Add' method, however the actual allocated object contains an Add method and 
							// thus our current approach will have to be use
							Type targetType = target.GetType();
							// The Add overload is chosen from the runtime type of the first value
							// only, so all later values must fit that same parameter type. An
							// empty or null-first list adds nothing.
							object first = valuelist.FirstOrDefault();
							if (first != null)
							{
								Type argType = first.GetType();
								MethodInfo method = targetType.GetMethod("Add", new Type[] { argType });
								if (method != null && method.IsPublic && !method.IsStatic)
								{
									foreach (var x in valuelist)
										method.Invoke(target, new object[] { x });
								}
								else
								{
									// The second lookup goes through runtime method resolution. If
									// neither lookup finds a public instance Add, the values are
									// silently dropped.
									method = targetType.GetRuntimeMethod("Add", new Type[] { argType });
									if (method != null && method.IsPublic && !method.IsStatic)
									{
										foreach (var x in valuelist)
											method.Invoke(target, new object[] { x });
									}
								}
							}
						}
					}
				}

				if (blockObject != null)
					blockObject.AfterEvaluateBlock(blockContext, this, v);

				o = target;
			}
			else
			{
				string msg = string.Format("Expression {0} returned null", instructionElement.Expression);
				LogUtility.Error(msg);
				throw new System.NullReferenceException(msg);
			}
			return o;
		}

		#endregion
	}
}
