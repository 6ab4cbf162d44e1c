/*
 * Loads the XML documentation file that accompanies an assembly and finds the member element for a
 * reflected method, property, field or type. XmlDocIdGenerator turns the reflection object into a
 * name string made of a prefix letter, a colon and a namespace-qualified path. XmlDocCommentReader
 * scans the doc/members/member elements for a matching name attribute and caches the hits.
 * XmlDocCommentReaderCache keeps one reader per assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.IO;

namespace OBBEBEX.Sigma.Scripting.Autocompletion
{
	internal static class XmlDocCommentReaderCache
	{
		/// <summary>
		/// A reader whose XML file was not found still constructs and is cached here, answering
		/// every lookup with null.
		/// </summary>
		private static Dictionary<Assembly, XmlDocCommentReader> _readerCache = new Dictionary<Assembly, XmlDocCommentReader>();

		internal static XmlDocCommentReader GetReader(Type t)
		{
			XmlDocCommentReader reader = null;
			var asm = t.Assembly;
			if (_readerCache.ContainsKey(asm))
			{
				reader = _readerCache[asm];
			}
			else
			{
				try
				{
					// The core library's assembly gets extra search folders: the current directory
					// and a fixed framework language folder under the SystemRoot environment
					// variable.
					if (asm.Equals(typeof(object).Assembly))
					{
						// We do this because the gathered XML doc data is not available next to MSCORLIB and need extra hints on where to locate it.
						string[] paths = new string[] { ".", System.Environment.GetEnvironmentVariable("SystemRoot") + "\\Microsoft.NET\\Framework\\v2.0.50727\\en" };
						reader = new XmlDocCommentReader(asm, paths);
					}
					else
					{
						reader = new XmlDocCommentReader(asm);
					}
				}
				catch
				{
					// Discard the reader if it cannot be read, e.g. due to permission issues
				}

				// A reader that threw during construction is not stored, so the next request for
				// the same assembly tries to load again.
				if (reader != null)
				{
					_readerCache.Add(asm, reader);
				}
			}
			return reader;
		}
	}

	internal class XmlDocCommentReader
	{
		/// <summary>
		/// Null when no documentation file was found; every lookup then returns null.
		/// </summary>
		private readonly XDocument _docComments;

		/// <summary>
		/// Creates an <see cref="XmlDocCommentReader"/> instance which will use the Xml comments corresponding to a given <see cref="Assembly"/>.
		/// </summary>
		/// <remarks>
		/// The comments will be effectively loaded from an XML file next to the assembly (having the same name as the assembly, but with the XML extension).
		/// </remarks>
		/// <param name="assembly">The assembly from which Xml comments should be loaded.</param>
		public XmlDocCommentReader(Assembly assembly)
			: this(assembly, null)
		{
		}

		public XmlDocCommentReader(Assembly assembly, string[] searchDirectories)
		{
			var docPath = _FindXmlDocPath(assembly, searchDirectories);
			if (docPath != null)
			{
				_docComments = XDocument.Load(docPath);
			}
		}

		internal XmlDocCommentReader(XDocument docComments)
		{
			_docComments = docComments;
		}

		/// <summary>
		/// Maps a member name string to a copy of its element; only found members are stored, so a
		/// miss scans the document again each time.
		/// </summary>
		private readonly Dictionary<string, XElement> _memberCache = new Dictionary<string, XElement>();

		public XElement GetComments(MethodInfo method)
		{
			return _GetMemberElement(XmlDocIdGenerator.GetId(method));
		}

		public XElement GetComments(PropertyInfo property)
		{
			return _GetMemberElement(XmlDocIdGenerator.GetId(property));
		}

		public XElement GetComments(FieldInfo field)
		{
			return _GetMemberElement(XmlDocIdGenerator.GetId(field));
		}

		public XElement GetComments(Type type)
		{
			return _GetMemberElement(XmlDocIdGenerator.GetId(type));
		}

		internal XElement ReadMember(string memberName)
		{
			return _GetMemberElement(memberName);
		}

		private XElement _GetMemberElement(string memberName)
		{
			if (_docComments == null || String.IsNullOrEmpty(memberName))
			{
				return null;
			}

			if (_memberCache.ContainsKey(memberName))
			{
				return _memberCache[memberName];
			}

			// The null-conditional chain gives null when the root is not doc or it has no members
			// child.
			var members = _docComments.Element("doc")?.Element("members")?.Elements("member");

			if (members == null)
			{
				return null;
			}

			// The first match wins, so when name attributes are duplicated only the earliest
			// element is returned.
			XElement m = members.FirstOrDefault(e => e.Attribute("name")?.Value == memberName);
			if (m == null)
			{
				return null;
			}

			// Reading the element through a reader yields a new element with no parent, detached
			// from _docComments; every caller asking for the same name then gets this same
			// instance.
			XElement copy = XElement.Load(m.CreateReader());
			_memberCache[memberName] = copy;
			return copy;
		}

		private static string _FindXmlDocPath(Assembly assembly, string[] searchDirectories)
		{
			string assemblyPath = assembly.Location;
			// Location is empty for assemblies loaded from bytes, which moves straight on to the
			// search directories.
			if (!String.IsNullOrEmpty(assemblyPath))
			{
				string xmlDocPath = System.IO.Path.ChangeExtension(assemblyPath, ".xml");
				if (File.Exists(xmlDocPath))
				{
					return xmlDocPath;
				}
			}

			if (searchDirectories != null)
			{
				// In the search directories the file name is the simple assembly name plus .xml,
				// e.g. Foo.xml for an assembly named Foo; directories are tried in array order and
				// empty entries are skipped.
				string docFileName = assembly.GetName().Name + ".xml";
				foreach (string directory in searchDirectories)
				{
					if (!String.IsNullOrEmpty(directory))
					{
						string docPath = Path.Combine(directory, docFileName);
						if (File.Exists(docPath))
						{
							return docPath;
						}
					}
				}
			}
			return null;
		}
	}

	internal static class XmlDocIdGenerator
	{
		public static string GetId(MethodInfo method)
		{
			if (method == null)
			{
				return null;
			}

			// M: is followed by the declaring type path, the method name and, only when there are
			// parameters, a comma-separated type list without spaces; a parameterless ToString on
			// System.Object gives M:System.Object.ToString.
			var sb = new System.Text.StringBuilder("M:");

			// System.String.CompareTo(System.String,System.StringComparison)
			_AppendTypeName(sb, method.DeclaringType);
			sb.Append('.').Append(method.Name);

			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length != 0)
			{
				sb.Append('(');
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}
					_AppendParameterType(sb, parameters[i].ParameterType);
				}
				sb.Append(')');
			}

			return sb.ToString();
		}

		public static string GetId(PropertyInfo property)
		{
			if (property == null)
			{
				return null;
			}

			var sb = new System.Text.StringBuilder("P:");

			_AppendTypeName(sb, property.DeclaringType);
			sb.Append('.').Append(property.Name);

			return sb.ToString();
		}

		public static string GetId(FieldInfo field)
		{
			if (field == null)
			{
				return null;
			}

			var sb = new System.Text.StringBuilder("F:");

			_AppendTypeName(sb, field.DeclaringType);
			sb.Append('.').Append(field.Name);

			return sb.ToString();
		}

		public static string GetId(Type type)
		{
			if (type == null)
			{
				return null;
			}

			var sb = new System.Text.StringBuilder("T:");
			_AppendTypeName(sb, type);

			return sb.ToString();
		}

		private static void _AppendTypeName(System.Text.StringBuilder sb, Type type)
		{
			// Nested types recurse through their declaring types, so Inner inside Outer in
			// namespace N gives N.Outer.Inner; the namespace is written once, by the outermost
			// type.
			if (type.IsNested)
			{
				_AppendTypeName(sb, type.DeclaringType);
				sb.Append('.');
			}
			else if (!String.IsNullOrEmpty(type.Namespace))
			{
				sb.Append(type.Namespace);
				sb.Append('.');
			}

			// don't convert generic or internal type name to Xml syntax
			sb.Append(type.Name);
		}

		private static void _AppendParameterType(System.Text.StringBuilder sb, Type type)
		{
			// Modifiers wrap the element type: a ref int parameter gives System.Int32@, an int[]
			// gives System.Int32[], and an int[] passed by ref gives System.Int32[]@.
			if (type.IsByRef)
			{
				_AppendParameterType(sb, type.GetElementType());
				sb.Append('@');
			}
			else if (type.IsArray)
			{
				_AppendParameterType(sb, type.GetElementType());
				sb.Append("[]");
			}
			else if (type.IsGenericType)
			{
				// Only the generic definition's name is written, so List<int> becomes
				// System.Collections.Generic.List`1 with no type arguments.
				var def = type.GetGenericTypeDefinition();
				_AppendTypeName(sb, def);
			}
			else
			{
				_AppendTypeName(sb, type);
			}
		}
	}
}
