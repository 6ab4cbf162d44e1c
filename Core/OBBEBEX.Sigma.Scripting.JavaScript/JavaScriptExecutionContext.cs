using System.Collections.Generic;
using OBBEBEX.Sigma.Scripting.Core;
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
	/// <summary>
	/// Variable lookup and assignment fall back to the outer context, and child contexts are kept
	/// under caller-chosen keys.
	/// </summary>
	public class JavaScriptExecutionContext : Context, IContextDerivation
	{
		private Dictionary<object, IContext> _derivedContexts = null;
		private IContext _outerContext = null;
        private bool _canceled = false;

		public JavaScriptExecutionContext()
		{
		}

		internal JavaScriptExecutionContext(IEnumerable<string> usingNamespaces)
			: base(usingNamespaces)
		{
		}

        internal bool IsCanceled
        { 
            get { return _canceled; }
            set { _canceled = value; }
        }

		public override bool SetValueIfDefined(string varName, object value)
		{
			if (base.SetValueIfDefined(varName, value))
			{
				return true;
			}
			else
			{
				var outerContext = OuterContext;
				return outerContext != null && outerContext.SetValueIfDefined(varName, value);
			}
		}

		/// <summary>
		/// An existing variable here or in any outer context is updated first; only an unknown name
		/// creates a local in this context.
		/// </summary>
		public override void BindVariable(string varName, object value)
		{
                if (SetValueIfDefined(varName, value))
                {
                    return;
                }

				BindLocal(varName, value);
		}

		/// <summary>
		/// The expression is bound unevaluated, so its value is computed wherever the variable is
		/// later read.
		/// </summary>
		public void BindDerivedVariable(string varName, string valueExpression)
		{
			var expr = new JavaScriptExpression();
			expr.Parse(valueExpression);
			// has to be evaluated by exection
			BindVariable(varName, expr);
		}


		/// <summary>
		/// Always binds in this context, with no search of the outer contexts.
		/// </summary>
		protected void BindLocal(string varName, object value)
		{
			base.BindVariable(varName, value);
		}

		/// <summary>
		/// The first registration for a key wins; later contexts under the same key are ignored,
		/// not replaced.
		/// </summary>
		public void RegisterDerivedContext(object key, IContext derivedContext)
		{
			if (_derivedContexts == null)
			{
				_derivedContexts = new Dictionary<object, IContext>();
			}

			if (!_derivedContexts.ContainsKey(key))
			{
				_derivedContexts.Add(key, derivedContext);
			}
		}

		/// <summary>
		/// Returns null when the key is unknown or nothing has been registered.
		/// </summary>
		public IContext GetDerivedContext(object key)
		{
			var retVal = default(IContext);

			if (_derivedContexts != null && _derivedContexts.ContainsKey(key))
			{
				retVal = _derivedContexts[key];
			}

			return retVal;
		}

        /// <summary>
        /// The object serves as both its own key and the new context's subject, with this context
        /// as the outer one.
        /// </summary>
        public IContext New(object self)
        {
            return New(self, self, this);
        }

        public IContext New(object key, object self)
        {
            return New(key, self, this);
        }

        /// <summary>
        /// context key may be different from object - in case of variable contexts
        /// we may associate variables in a particular context with two contexts
        /// one used to create the instance that references it (e.g. a function call
        /// from within a JavaScript function library), and the key
        /// for the 'outer execution context' outer from that - e.g. there that 
        /// the script function was called.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="self"></param>
        /// <param name="outerContext"></param>
        /// <returns></returns>
        protected virtual IContext New(object index, object self, IContext outerContext)
		{
			var derivedContext = new ObjectContext(self, outerContext);
			RegisterDerivedContext(index, derivedContext);

			return derivedContext;
		}

		/// <summary>
		/// The dictionary is created on first access, and callers can change it directly, skipping
		/// the first-wins rule of RegisterDerivedContext.
		/// </summary>
		public IDictionary<object, IContext> DerivedContexts
		{
			get 
			{
				if (_derivedContexts == null)
				{
					_derivedContexts = new Dictionary<object, IContext>();
				}

				return _derivedContexts; 
			}
		}

		public IContext OuterContext
		{
			get 
			{
				return _outerContext;
			}
			internal set 
			{ 
				_outerContext = value;
			}
		}

		public IContext RootContext
		{
			get { throw new System.NotImplementedException(); }
		}

		public IContext FindContext(object contextKey)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// The new context keeps the using namespaces but neither the outer context nor the derived
		/// contexts.
		/// </summary>
		public override IContext New()
		{
			return new JavaScriptExecutionContext(UsingNamespaces);
		}

		public object UnitSystem { get; set; }

	}
}
