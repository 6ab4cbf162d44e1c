/*
 * Holds the key/value pairs of a Fortran-style namelist and reads and writes them. Load splits the
 * text into tokens with Parse, joins the values that follow each key into one space-separated
 * string, and stores it under the lower-cased key; the typed getters convert that string when
 * asked. Save hands the pairs to NamelistWriter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.IO;

public class Namelist
{
    /// <summary>
    /// Keys from Load are lower-case and their values are strings; Set stores any object under the
    /// exact key it is given.
    /// </summary>
    private readonly Dictionary<string, object> values;

    public Namelist()
    {
        values = new Dictionary<string, object>();
    }

    public string Name { get; set; }

    public IEnumerable<KeyValuePair<string, object>> Content => values;

    public T Get<T>(string key)
    {
        // The value is cast, not converted, so after Load only string or object succeeds.
        return (T)values[key];
    }

    public double GetDouble(string key, double defaultValue)
    {
        if (!values.ContainsKey(key))
            return defaultValue;

        return Convert.ToDouble(values[key], CultureInfo.InvariantCulture);
    }

    public double[] GetDoubles(string key, string defaultValue)
    {
        var s = GetString(key, defaultValue);
        if (s == null)
            return null;
        // Values from Load are joined with single spaces, so "1.0 2.0" splits into two numbers.
        var ss = Regex.Split(s, @"\s+");
        if (ss.Length == 0)
            return new double[0];

        var list = new double[ss.Length];

        for (var i = 0; i < ss.Length; i++)
            list[i] = Convert.ToDouble(ss[i], CultureInfo.InvariantCulture);

        return list;
    }

    public int GetInt(string key, int defaultValue)
    {
        if (!values.ContainsKey(key))
            return defaultValue;

        return Convert.ToInt32(values[key]);
    }

    public string GetString(string key, string defaultValue)
    {
        if (!values.ContainsKey(key))
            return defaultValue;

        // Quoted strings keep their quotes when stored and lose them here, so 'my run' comes back
        // as my run.
        return Convert.ToString(values[key]).Trim('\'');
    }

    public void Save(Stream stream)
    {
        // The writer's constructor writes the header from Name, its Close writes only the closing
        // '/', and disposing it flushes and closes the stream.
        using (var writer = new NamelistWriter(stream, Name))
        {
            foreach (var pair in values)
                writer.Write(pair.Key, pair.Value);
            writer.Close();
        }
    }

    public void Set(string key, object value)
    {
        values[key] = value;
    }

    private static IEnumerable<string> Parse(string text)
    {
        var fields = new List<string>();
        var start = 0;
        // These characters end an unquoted token; the separator itself is consumed, not returned
        // as a field.
        var separator = " '!&\r\n=,".ToCharArray();

        // As we go through the text we build lists of tokens (numbers, strings, booleans and namelist keys)
        while (start + 1 < text.Length)
        {
            // Because the rest of the line is dropped, comments and the '&name' header line never
            // become fields.
            if (text[start] == '!' || text[start] == '&') // read to end of line and start over
            {
                var end = text.IndexOf('\n', start + 1);
                if (end < 0)
                    end = text.Length;

                start = end + 1;
            }
            else if (text[start] == '\'')
            {
                // The field keeps both quotes, and an unclosed quote runs to the end of the text.
                var end = text.IndexOf('\'', start + 1);
                if (end < 0)
                    end = text.Length - 1;

                if (end - start + 1 > 0)
                {
                    // Collect strings without trimming
                    var item = text.Substring(start, end - start + 1);
                    fields.Add(item);
                }

                start = end + 1;
            }
            else
            {
                var end = text.IndexOfAny(separator, start);
                if (end < 0)
                    end = text.Length;

                if (end - start > 0)
                {
                    // Collect number, booleans and keys
                    var item = text.Substring(start, end - start);
                    if (item.Length > 0)
                        fields.Add(item);
                }

                start = end + 1;
            }
        }

        return fields.ToArray();
    }

    private static string RemoveExcessiveSpaces(string value)
    {
        while (true)
        {
            var doubleSpace = value.IndexOf("  ", StringComparison.OrdinalIgnoreCase);
            if (doubleSpace < 0)
                break;

            // Removes one space from each pair until no pair is left, so a run of any length
            // shrinks to a single space.
            value = value.Remove(doubleSpace, 1);
        }

        return value;
    }

    private void Add(string key, object value)
    {
        if (key == null)
            return;

        if (value is string)
            value = RemoveExcessiveSpaces(value as string);

        key = key.ToLower();

        // Only the first value for a key is kept; a later duplicate, in any letter case, is
        // ignored.
        if (!values.ContainsKey(key))
            values.Add(key, value);
    }

    public void Load(Stream stream)
    {
        values.Clear();
        string text;
        using (var streamReader = new StreamReader(stream))
        {
            text = streamReader.ReadToEnd();
        }

        var fields = Parse(text);

        string lastKey = null;
        string lastValue = null;
        var wasEqual = false;

        foreach (var item in fields)
        {
            if (IsComment(item))
                continue;

            // Load does not reset Name, so the first field becomes Name only while Name is still
            // null.
            if (Name == null) // first field - namelist name
            {
                Name = item;
            }
            else if (item == "=")
            {
                wasEqual = true;
            }
            else if (ParseBool(item))
            {
                // A boolean is stored at once; when the next key arrives, Add finds the key
                // already present and leaves it.
                lastValue = item;
                Add(lastKey, lastValue);
            }
            else
            {
                // A token that starts with a letter opens a new key, and the previous key and its
                // collected value are stored first. For example, title = 'my  run' gives key title
                // with value 'my run' once the spaces are collapsed.
                if (IsKey(item) && !wasEqual)
                {
                    Add(lastKey, lastValue);
                    lastKey = item;
                    lastValue = string.Empty;
                }

                if (IsString(item) || ParseBool(item))
                {
                    if (lastValue != null)
                    {
                        if (lastValue.Length > 0)
                            lastValue += " ";
                        lastValue += item;
                    }

                    wasEqual = false;
                }

                // Numbers, including those that start with '-' or '.', are appended with a space
                // between them; a token that passes none of the tests, such as '/', is dropped.
                if (IsNumber(item))
                {
                    if (lastValue != null)
                    {
                        if (lastValue.Length > 0)
                            lastValue += " ";
                        lastValue += item;
                    }

                    wasEqual = false;
                }
            }
        }

        // Stores the last key, since no following key triggers it.
        Add(lastKey, lastValue);
    }

    private static bool ParseBool(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        s = s.ToLower();

        return s == "t" || s == "f" || s == ".true." || s == ".false.";
    }

    private static bool IsComment(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        return s[0] == '!' || s[0] == '&';
    }

    private static bool IsKey(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        return char.IsLetter(s[0]);
    }

    private static bool IsNumber(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        return char.IsNumber(s[0]) ||
               char.IsDigit(s[0]) ||
               s[0] == '-' ||
               s[0] == '.';
    }

    private static bool IsString(string s)
    {
        if (string.IsNullOrEmpty(s))
            return false;

        return s[0] == '\'';
    }
}
