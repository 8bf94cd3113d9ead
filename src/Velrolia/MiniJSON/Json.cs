/*
 * Converts JSON text into nested dictionaries, lists and primitives, and writes such values back
 * out as JSON. Deserialize drives a private Parser that holds the text and one cursor. Each Parse
 * method expects the cursor on its value's first character and leaves it just past the value,
 * calling the others recursively as the text dictates. Any exception the parser raises, including
 * reading past the end, becomes null in Deserialize. Serialize runs the recursive Write, which
 * picks a JSON form from each value's runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Velrolia.MiniJSON
{
    /// <summary>
    /// JSON text to and from plain objects: objects are Dictionary&lt;string, object&gt;, arrays
    /// List&lt;object&gt;, integers long, fractions double, then string, bool and null.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Returns null for null or malformed text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                // One value is parsed, and after it only whitespace may remain. In "1 2" the
                // number stops at the space, and the leftover 2 makes the result null. Empty or
                // all-blank text fails inside ParseValue and also gives null, as does the literal
                // null, so a caller can't tell that literal from an error.
                var parser = new Parser(json);
                object value = parser.ParseValue();
                parser.SkipWhite();
                return parser.AtEnd ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Dictionary<string, object> DeserializeObject(string json)
        {
            // Well-formed JSON whose top value is an array or a primitive also gives null, since
            // only a parsed object passes the cast.
            return Deserialize(json) as Dictionary<string, object>;
        }

        public static string Serialize(object obj)
        {
            var builder = new StringBuilder();
            Write(builder, obj);
            return builder.ToString();
        }

        /// <summary>
        /// The order of the tests picks the form. Strings, chars and Guids come before IConvertible
        /// and IEnumerable, so they are quoted. Bool and enums come before IConvertible, so they
        /// give true/false and the enum's number. Dictionaries come before IEnumerable. Floats and
        /// doubles use the round-trip format with invariant culture, so they read back as the same
        /// value. DateTime skips the IConvertible branch and ends as a quoted ToString.
        /// </summary>
        private static void Write(StringBuilder b, object value)
        {
            if (value == null) b.Append("null");
            else if (value is string || value is Guid || value is char) WriteString(b, value.ToString());
            else if (value is bool) b.Append((bool)value ? "true" : "false");
            else if (value is Enum) b.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (value is float) b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is double) b.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (value is IConvertible && !(value is DateTime)) b.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
            else if (value is IDictionary)
            {
                b.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first) b.Append(',');
                    first = false;
                    // Keys of any type become JSON strings through ToString, so an integer key 5
                    // is written as "5".
                    WriteString(b, entry.Key.ToString());
                    b.Append(':');
                    Write(b, entry.Value);
                }
                b.Append('}');
            }
            else if (value is IEnumerable)
            {
                b.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first) b.Append(',');
                    first = false;
                    Write(b, item);
                }
                b.Append(']');
            }
            else WriteString(b, value.ToString());
        }

        private static void WriteString(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\b': b.Append("\\b"); break;
                    case '\f': b.Append("\\f"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
                        else b.Append(c);
                        break;
                }
            }
            b.Append('"');
        }

        private class Parser
        {
            private readonly string json;
            private int pos;

            public Parser(string json)
            {
                this.json = json;
            }

            public bool AtEnd { get { return pos >= json.Length; } }

            public void SkipWhite()
            {
                while (!AtEnd && char.IsWhiteSpace(json[pos])) pos++;
            }

            /// <summary>
            /// Dispatches on the first non-blank character. A true, false or null literal only has
            /// to match at the cursor, so "truex" parses as true here. The leftover x is then
            /// rejected by the caller's separator or end check.
            /// </summary>
            public object ParseValue()
            {
                SkipWhite();
                char c = json[pos];
                if (c == '{') return ParseObject();
                if (c == '[') return ParseArray();
                if (c == '"') return ParseString();
                if (c == '-' || char.IsDigit(c)) return ParseNumber();
                if (Take("true")) return true;
                if (Take("false")) return false;
                if (Take("null")) return null;
                throw new FormatException("Unexpected character at " + pos);
            }

            private bool Take(string word)
            {
                if (string.CompareOrdinal(json, pos, word, 0, word.Length) != 0) return false;
                pos += word.Length;
                return true;
            }

            private void Expect(char c)
            {
                SkipWhite();
                if (AtEnd || json[pos] != c) throw new FormatException("Expected '" + c + "' at " + pos);
                pos++;
            }

            /// <summary>
            /// After '{' is skipped, each pass reads a key, a colon and a value, then json[pos++]
            /// takes the separator. A comma loops again, and anything else must be '}'. In
            /// {"a":1,"b":2} the comma after 1 loops and the '}' after 2 ends it. A repeated key
            /// keeps its last value, and a trailing comma fails in ParseString.
            /// </summary>
            private Dictionary<string, object> ParseObject()
            {
                var dict = new Dictionary<string, object>();
                pos++;
                SkipWhite();
                if (json[pos] == '}') { pos++; return dict; }
                do
                {
                    SkipWhite();
                    string key = ParseString();
                    Expect(':');
                    dict[key] = ParseValue();
                    SkipWhite();
                } while (json[pos++] == ',');
                if (json[pos - 1] != '}') throw new FormatException("Expected '}' at " + (pos - 1));
                return dict;
            }

            private List<object> ParseArray()
            {
                var list = new List<object>();
                pos++;
                SkipWhite();
                if (json[pos] == ']') { pos++; return list; }
                do
                {
                    list.Add(ParseValue());
                    SkipWhite();
                } while (json[pos++] == ',');
                if (json[pos - 1] != ']') throw new FormatException("Expected ']' at " + (pos - 1));
                return list;
            }

            private string ParseString()
            {
                if (json[pos] != '"') throw new FormatException("Expected string at " + pos);
                var b = new StringBuilder();
                pos++;
                while (true)
                {
                    char c = json[pos++];
                    if (c == '"') return b.ToString();
                    if (c != '\\') { b.Append(c); continue; }
                    c = json[pos++];
                    switch (c)
                    {
                        case 'b': b.Append('\b'); break;
                        case 'f': b.Append('\f'); break;
                        case 'n': b.Append('\n'); break;
                        case 'r': b.Append('\r'); break;
                        case 't': b.Append('\t'); break;
                        case 'u':
                            b.Append((char)int.Parse(json.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default: b.Append(c); break;
                    }
                }
            }

            /// <summary>
            /// Takes the longest run of sign, digit, dot and exponent characters without checking
            /// their order. "42" gives long 42, while "1.5" and "1e3" give doubles. An integer past
            /// long's range falls through to double, and "1-2" throws from double.Parse.
            /// </summary>
            private object ParseNumber()
            {
                int start = pos;
                while (!AtEnd && "+-0123456789.eE".IndexOf(json[pos]) >= 0) pos++;
                string number = json.Substring(start, pos - start);
                long integer;
                if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
                {
                    return integer;
                }
                return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
