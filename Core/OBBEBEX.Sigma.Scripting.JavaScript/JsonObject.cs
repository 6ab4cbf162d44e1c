/*
 * A name-keyed property bag that meets IDynamicObject but has no methods. Reading a missing name
 * returns null, and writing either adds the name or replaces its value. HasMethod always reports
 * false, and InvokeMethod always throws. ToString prints the entries between braces, one key per
 * line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using OBBEBEX.Sigma.Scripting.Core;

namespace OBBEBEX.Sigma.Scripting.JavaScript
{
    /// <summary>
    /// Represents a script object, but does not support methods
    /// Could be used to parse JSON stored objects
    /// </summary>
    public class JsonObject : IDynamicObject
    {
        private Dictionary<string, object> _values;

        public IEnumerable<string> Properties
        {
            get { return _values.Keys; }
        }

        public JsonObject()
        {
            _values = new Dictionary<string, object>();
        }

        /// <summary>
        /// A missing name gives null, so a stored null and an absent property look the same;
        /// HasProperty tells them apart.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            if (_values.ContainsKey(propertyName))
            {
                return _values[propertyName];
            }
            return null;
        }

        public void SetProperty(string propertyName, object value)
        {
            if (_values.ContainsKey(propertyName))
            {
                _values[propertyName] = value;
            }
            else
            {
                _values.Add(propertyName, value);
            }
        }

        public bool HasProperty(string propertyName)
        {
            return _values.ContainsKey(propertyName);
        }

        public bool HasMethod(string methodName)
        {
            return false;
        }

        public object InvokeMethod(string methodName, object[] arguments)
        {
            throw new System.InvalidOperationException("JsonObject has no methods");
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("{");
            foreach(KeyValuePair<string, object> kvp in _values)
            {
                // Doubles use the invariant culture so the decimal separator is always a dot, e.g.
                // 1.5 prints as "1.5" rather than "1,5" under some cultures. Other values print as
                // AppendFormat renders them, and strings are not quoted or escaped.
                if (kvp.Value is double)
                {
                    builder.AppendFormat("\t\"{0}\" : {1}", kvp.Key, ((double)kvp.Value).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    builder.AppendFormat("\t\"{0}\" : {1}", kvp.Key, kvp.Value);
                }
                builder.AppendLine();
            }
            builder.AppendLine("}");
            return builder.ToString();
        }
    }
}
