/*
 * Wraps one reflected member or type found during completion and lazily produces the two texts
 * shown for it: a signature-like short description built from reflection, and a details string
 * taken from the summary in the assembly's XML documentation. Both are kept in fields after the
 * first successful computation, and the short description and doc element can also be preset
 * through setters. The documentation lookup goes through the shared per-assembly reader cache and
 * the id generator, and any exception on that path is swallowed, so missing documentation only
 * leaves the values null.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml.Linq;

namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	internal class BindingInfo : IBindingInfo
	{
		/// <summary>
		/// Null or empty means not yet computed, so an empty preset value is rebuilt on the next
		/// read.
		/// </summary>
		private string _shortDescription;
		private string _details;
		/// <summary>
		/// Filled as a side effect of _RetrieveDetailsCore, together with _details.
		/// </summary>
		private XElement _docElement;

		internal BindingInfo(Object bindingTarget, SymbolType symbolType)
		{
			Type = symbolType;
			Binding = bindingTarget;
		}

		public SymbolType Type { get; private set; }

		public object Binding { get; private set; }

		/// <summary>
		/// The raw doc element
		/// </summary>
		public XElement DocElement
		{
			get
			{
				if (_docElement != null)
				{
					return _docElement;
				}

				// When no documentation is found the field stays null, so every later read repeats
				// the lookup.
				_RetrieveDetails();

				return _docElement;
			}
			set { _docElement = value; }
		}

		public String ShortDescription
		{
			get
			{
				// In case it was preset
				if (!String.IsNullOrEmpty(_shortDescription))
				{
					return _shortDescription;
				}

				// Get from reflection
				var sb = new StringBuilder();
				// For a method Foo(int count, string name) returning bool this yields "(count :
				// Int32, name : String) : Boolean" followed by a line break; type names are short,
				// without namespace.
				if (Binding is MethodInfo)
				{
					var members = Binding as MethodInfo;
					sb.Append("(");
					int i = 0;
					foreach (var p in members.GetParameters())
					{
						if (i > 0)
						{
							sb.Append(", ");
						}
						sb.Append(p.Name);
						sb.Append(" : ");
						sb.Append(p.ParameterType.Name);
						i++;
					}
					sb.Append(") : ");
					sb.Append(members.ReturnType.Name);
					sb.Append(Environment.NewLine);
					_shortDescription = sb.ToString();
				}
				else if (Binding is PropertyInfo)
				{
					var property = Binding as PropertyInfo;
					_shortDescription = String.Format("Property of type {0}", property.PropertyType.Name);
				}
				else if (Binding is FieldInfo)
				{
					var @field = Binding as FieldInfo;
					_shortDescription = String.Format("Field of type {0}", @field.FieldType.Name);
				}
				else if (Binding is Type)
				{
					var type = Binding as Type;
					_shortDescription = type.IsValueType ? ".NET Value type" : ".NET Class";
				}
				// Bindings of any other kind, such as a namespace or keyword, leave the field
				// unset, so null is returned unless a value was preset.
				return _shortDescription;
			}
			set { _shortDescription = value; }
		}

		public String Details
		{
			get
			{
				// In case it was preset
				if (!String.IsNullOrEmpty(_details))
				{
					return _details;
				}

				// Get it from xml-doc
				_RetrieveDetails();

				// Stays null when no member element was found, and the lookup then repeats on each
				// read; a member element without a summary gives the fixed fallback text instead.
				return _details;
			}
		}

		public override string ToString()
		{
			return ShortDescription;
		}

		void _RetrieveDetails()
		{
			// Any exception from reflection, file access or XML parsing is discarded, leaving
			// _details and _docElement as they were.
			try
			{
				_RetrieveDetailsCore();
			}
			catch
			{
				// Skip failures
			}
		}

		void _RetrieveDetailsCore()
		{
			// Get readers
			XmlDocCommentReader reader = null;

			// Get the Element
			XElement doc = null;
			if (Binding is MethodInfo)
			{
				// MethodInfo
				var method = Binding as MethodInfo;
				// The reader is chosen by the declaring type's assembly, so an inherited member is
				// looked up in the documentation of the assembly that declares it.
				if (!String.IsNullOrEmpty(XmlDocIdGenerator.GetId(method)))
				{
					reader = _GetReader(method.DeclaringType);
					if (reader != null)
					{
						doc = reader.GetComments(method);
					}
				}
			}
			else if (Binding is PropertyInfo)
			{
				// PropertyInfo
				var pinfo = Binding as PropertyInfo;
				if (!String.IsNullOrEmpty(XmlDocIdGenerator.GetId(pinfo)))
				{
					reader = _GetReader(pinfo.DeclaringType);
					if (reader != null)
					{
						doc = reader.GetComments(pinfo);
					}
				}
			}
			else if (Binding is FieldInfo)
			{
				// FieldInfo
				var f = Binding as FieldInfo;
				if (!String.IsNullOrEmpty(XmlDocIdGenerator.GetId(f)))
				{
					reader = _GetReader(f.DeclaringType);
					if (reader != null)
					{
						doc = reader.GetComments(f);
					}
				}
			}
			else if (Binding is Type)
			{
				// Type
				var t = Binding as Type;
				if (!String.IsNullOrEmpty(XmlDocIdGenerator.GetId(t)))
				{
					reader = _GetReader(t);
					if (reader != null)
					{
						doc = reader.GetComments(t);
					}
				}
			}

			// Get the details
			if (doc != null)
			{
				_docElement = doc;

				var summary = doc.Element("summary");
				if (summary != null)
				{
					// Value concatenates all text inside summary, including that of nested tags,
					// without the markup.
					_details = summary.Value;
				}
				else
				{
					_details = "No details available";
				}
			}
		}

		XmlDocCommentReader _GetReader(Type t)
		{
			return XmlDocCommentReaderCache.GetReader(t);
		}
	}
}
