// Stand-in for the SimpleJSON library, written for this project from its callers in the game
// source. It only offers what those callers use. The enums (JSONNodeType, ...) come from
// src/SimpleJSON/JSONDefine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every JSON value. Reading a missing key gives a placeholder node that compares equal
    /// to null, reads as "" / 0 / false, and is added to its parent when something is assigned
    /// through it. A JSON null literal also compares equal to null.
    /// </summary>
    public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        public abstract JSONNodeType Tag { get; }

        /// <summary>Text of a string, number or bool; "" for containers, null literals and missing keys.</summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        /// <summary>Reading a missing key returns a placeholder; writing to a node that is not an object is ignored.</summary>
        public virtual JSONNode this[string key]
        {
            // In SimpleJSON the base indexer getters return null for a node that is neither an
            // object nor an array, so member access on the result throws there. Here they return a
            // placeholder that reads as "" or 0 and compares equal to null.
            get { return new JSONLazy(this, key); }
            set { }
        }

        /// <summary>Reading past the end returns a placeholder; writing to a node that is not an array is ignored.</summary>
        public virtual JSONNode this[int index]
        {
            get { return new JSONLazy(this, index); }
            set { }
        }

        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>True for a JSON null literal and for a missing-key placeholder.</summary>
        private bool IsNullLike
        {
            get
            {
                JSONNodeType t = Tag;
                return t == JSONNodeType.NullValue || t == JSONNodeType.None;
            }
        }

        /// <summary>This node when it is an array, otherwise null.</summary>
        public virtual JSONArray AsArray
        {
            get { return null; }
        }

        internal virtual double AsDouble
        {
            get
            {
                double d;
                return JSONNumber.TryParseNumber(Value, out d) ? d : 0.0;
            }
        }

        public virtual long AsLong
        {
            get
            {
                string s = Value;
                long l;
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    return l;
                }
                double d;
                return JSONNumber.TryParseNumber(s, out d) ? JSONNumber.DoubleToLong(d) : 0L;
            }
        }

        public int AsInt
        {
            get { return unchecked((int)AsLong); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        /// <summary>
        /// Differs from SimpleJSON for text that is neither a bool nor a number. The library
        /// returns true for any non-empty Value there, while this stub parses the text as a number
        /// and tests it against zero. So "0" reads true in the library and false here, and "yes"
        /// reads true there and false here.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                string s = Value;
                bool b;
                if (bool.TryParse(s, out b))
                {
                    return b;
                }
                double d;
                return JSONNumber.TryParseNumber(s, out d) && d != 0.0;
            }
        }

        /// <summary>Compact JSON text of this node.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal static JSONNode OrNull(JSONNode node)
        {
            if (node is null)
            {
                return new JSONNull();
            }
            JSONLazy lazy = node as JSONLazy;
            if (lazy is not null)
            {
                // Storing a placeholder stores what it stands for: its container, or null.
                return lazy.Realized ?? new JSONNull();
            }
            return node;
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        // Equality: null, JSON null literals and missing-key placeholders are all equal to each
        // other; any other node is equal only to itself.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            JSONNode nb = b as JSONNode;
            bool aNull = a is null || a.IsNullLike;
            bool bNull = b is null || (nb is not null && nb.IsNullLike);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return IsNullLike ? 0 : base.GetHashCode();
        }

        // Conversions used by the callers: assigning plain values into nodes, and reading nodes
        // straight into strings.
        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator string(JSONNode node)
        {
            return node is null ? null : node.Value;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(long n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(float n)
        {
            return JSONNumber.FromFloat(n);
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }
    }

    /// <summary>Key/value object. Keys keep their insertion order when written.</summary>
    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> map = new Dictionary<string, JSONNode>();
        private readonly List<string> order = new List<string>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Object; }
        }

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode v;
                if (key != null && map.TryGetValue(key, out v))
                {
                    return v;
                }
                return new JSONLazy(this, key);
            }
            set
            {
                if (key == null)
                {
                    return;
                }
                if (!map.ContainsKey(key))
                {
                    order.Add(key);
                }
                map[key] = OrNull(value);
            }
        }

        /// <summary>Same as assigning this[key]; lets callers use collection initializers.</summary>
        public void Add(string key, JSONNode item)
        {
            this[key] = item;
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            // Iterates over a snapshot, so callers may modify the object while iterating.
            foreach (string key in order.ToArray())
            {
                yield return new KeyValuePair<string, JSONNode>(key, map[key]);
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < order.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, order[i]);
                sb.Append(':');
                map[order[i]].WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>Ordered list. Assigning to index -1 (or to any index past the end) appends.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Array; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public override JSONArray AsArray
        {
            get { return this; }
        }

        public override JSONNode this[int index]
        {
            get
            {
                if (index >= 0 && index < list.Count)
                {
                    return list[index];
                }
                return new JSONLazy(this, index);
            }
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    list[index] = OrNull(value);
                }
                else
                {
                    list.Add(OrNull(value));
                }
            }
        }

        /// <summary>Elements come with an empty key, which the callers' key checks skip.</summary>
        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JSONNode n in list.ToArray())
            {
                yield return new KeyValuePair<string, JSONNode>(string.Empty, n);
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    internal sealed class JSONString : JSONNode
    {
        private string data;

        public JSONString(string s)
        {
            data = s ?? string.Empty;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.String; }
        }

        public override string Value
        {
            get { return data; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    /// <summary>
    /// Number held either as a long (integers, exact) or as a double. Text is always invariant
    /// culture; NaN and infinities, which JSON cannot hold, are written as strings ("NaN",
    /// "Infinity", "-Infinity") that read back as the same number.
    /// </summary>
    internal sealed class JSONNumber : JSONNode
    {
        private bool isLong;
        private long longValue;
        private double doubleValue;

        public JSONNumber(long n)
        {
            isLong = true;
            longValue = n;
        }

        public JSONNumber(double n)
        {
            isLong = false;
            doubleValue = n;
        }

        /// <summary>Keeps the shortest decimal form of the float, so 0.1f is written as 0.1.</summary>
        internal static JSONNumber FromFloat(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f))
            {
                return new JSONNumber((double)f);
            }
            return new JSONNumber(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Number; }
        }

        public override string Value
        {
            get
            {
                return isLong
                    ? longValue.ToString(CultureInfo.InvariantCulture)
                    : doubleValue.ToString("R", CultureInfo.InvariantCulture);
            }
        }

        internal override double AsDouble
        {
            get { return isLong ? longValue : doubleValue; }
        }

        public override long AsLong
        {
            get { return isLong ? longValue : DoubleToLong(doubleValue); }
        }

        public override bool AsBool
        {
            get { return isLong ? longValue != 0 : doubleValue != 0.0; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (!isLong && (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue)))
            {
                WriteString(sb, Value);
            }
            else
            {
                sb.Append(Value);
            }
        }

        internal static bool TryParseNumber(string s, out double d)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>Truncates toward zero; NaN gives 0 and out-of-range values clamp.</summary>
        internal static long DoubleToLong(double d)
        {
            if (double.IsNaN(d))
            {
                return 0L;
            }
            if (d >= 9223372036854775807.0)
            {
                return long.MaxValue;
            }
            if (d <= -9223372036854775808.0)
            {
                return long.MinValue;
            }
            return (long)d;
        }
    }

    internal sealed class JSONBool : JSONNode
    {
        private bool data;

        public JSONBool(bool b)
        {
            data = b;
        }

        public override JSONNodeType Tag
        {
            get { return JSONNodeType.Boolean; }
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
        }

        internal override double AsDouble
        {
            get { return data ? 1.0 : 0.0; }
        }

        public override long AsLong
        {
            get { return data ? 1L : 0L; }
        }

        public override bool AsBool
        {
            get { return data; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append(data ? "true" : "false");
        }
    }

    /// <summary>The JSON null literal. Compares equal to null and reads as "" / 0 / false.</summary>
    internal sealed class JSONNull : JSONNode
    {
        /// <summary>
        /// SimpleJSON's null literal reports its Value as "null". This stub has no Value override,
        /// so the base "" is returned, and the implicit string conversion also gives "".
        /// </summary>
        public override JSONNodeType Tag
        {
            get { return JSONNodeType.NullValue; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }

    /// <summary>
    /// Placeholder for a missing key or index. It is not stored in its parent until something is
    /// assigned through it: then an object (string key) or array (int index) is created, put into
    /// the parent (creating the parent's own placeholder chain too) and used from then on.
    /// </summary>
    internal sealed class JSONLazy : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private readonly int index;
        private readonly bool byIndex;

        internal JSONNode Realized;

        internal JSONLazy(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        internal JSONLazy(JSONNode parent, int index)
        {
            this.parent = parent;
            this.index = index;
            byIndex = true;
        }

        public override JSONNodeType Tag
        {
            get { return Realized is not null ? Realized.Tag : JSONNodeType.None; }
        }

        public override JSONArray AsArray
        {
            // SimpleJSON's placeholder creates a new array, stores it in the parent and returns it
            // when AsArray is read. This stub only returns the array if an earlier assignment
            // already created it, and otherwise returns null without changing the parent.
            get { return Realized is not null ? Realized.AsArray : null; }
        }

        public override JSONNode this[string k]
        {
            get { return Realized is not null ? Realized[k] : new JSONLazy(this, k); }
            set { Realize(false)[k] = value; }
        }

        public override JSONNode this[int i]
        {
            get { return Realized is not null ? Realized[i] : new JSONLazy(this, i); }
            set { Realize(true)[i] = value; }
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return Realized is not null ? Realized.GetEnumerator() : base.GetEnumerator();
        }

        private JSONNode Realize(bool asArray)
        {
            if (Realized is null)
            {
                JSONNode created = asArray ? (JSONNode)new JSONArray() : new JSONObject();
                if (byIndex)
                {
                    parent[index] = created;
                }
                else
                {
                    parent[key] = created;
                }
                Realized = created;
            }
            return Realized;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (Realized is not null)
            {
                Realized.WriteTo(sb);
            }
            else
            {
                sb.Append("null");
            }
        }
    }

    public static class JSON
    {
        /// <summary>
        /// Parses JSON text. Returns null for null, empty or malformed text (including trailing
        /// garbage), so callers can test the result against null instead of catching.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
            {
                return null;
            }
            var parser = new Parser(aJSON);
            try
            {
                parser.SkipSpace();
                JSONNode result = parser.ParseValue(0);
                parser.SkipSpace();
                if (parser.pos != aJSON.Length)
                {
                    return null;
                }
                return result;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private sealed class Parser
        {
            private const int MaxDepth = 1000;
            private readonly string s;
            internal int pos;

            internal Parser(string s)
            {
                this.s = s;
            }

            private static FormatException Fail()
            {
                return new FormatException("bad JSON");
            }

            internal void SkipSpace()
            {
                while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r' || s[pos] == '\uFEFF'))
                {
                    pos++;
                }
            }

            private void Expect(char c)
            {
                if (pos >= s.Length || s[pos] != c)
                {
                    throw Fail();
                }
                pos++;
            }

            private void ExpectWord(string w)
            {
                if (string.CompareOrdinal(s, pos, w, 0, w.Length) != 0)
                {
                    throw Fail();
                }
                pos += w.Length;
            }

            internal JSONNode ParseValue(int depth)
            {
                if (depth > MaxDepth || pos >= s.Length)
                {
                    throw Fail();
                }
                char c = s[pos];
                switch (c)
                {
                    case '{': return ParseObject(depth + 1);
                    case '[': return ParseArray(depth + 1);
                    case '"': return new JSONString(ParseString());
                    case 't': ExpectWord("true"); return new JSONBool(true);
                    case 'f': ExpectWord("false"); return new JSONBool(false);
                    case 'n': ExpectWord("null"); return new JSONNull();
                    default:
                        if (c == '-' || (c >= '0' && c <= '9'))
                        {
                            return ParseNumber();
                        }
                        throw Fail();
                }
            }

            private JSONObject ParseObject(int depth)
            {
                var obj = new JSONObject();
                Expect('{');
                SkipSpace();
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                while (true)
                {
                    SkipSpace();
                    if (pos >= s.Length || s[pos] != '"')
                    {
                        throw Fail();
                    }
                    string key = ParseString();
                    SkipSpace();
                    Expect(':');
                    SkipSpace();
                    // A repeated key keeps the last value.
                    obj[key] = ParseValue(depth);
                    SkipSpace();
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect('}');
                    return obj;
                }
            }

            private JSONArray ParseArray(int depth)
            {
                var arr = new JSONArray();
                Expect('[');
                SkipSpace();
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return arr;
                }
                while (true)
                {
                    SkipSpace();
                    arr[-1] = ParseValue(depth);
                    SkipSpace();
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(']');
                    return arr;
                }
            }

            private string ParseString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (pos >= s.Length)
                    {
                        throw Fail();
                    }
                    char c = s[pos++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (pos >= s.Length)
                    {
                        throw Fail();
                    }
                    char e = s[pos++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Surrogate pairs arrive as two escapes and simply join in the string.
                            if (pos + 4 > s.Length)
                            {
                                throw Fail();
                            }
                            int code = 0;
                            for (int i = 0; i < 4; i++)
                            {
                                code = code * 16 + HexDigit(s[pos++]);
                            }
                            sb.Append((char)code);
                            break;
                        default:
                            throw Fail();
                    }
                }
            }

            private static int HexDigit(char c)
            {
                if (c >= '0' && c <= '9') return c - '0';
                if (c >= 'a' && c <= 'f') return c - 'a' + 10;
                if (c >= 'A' && c <= 'F') return c - 'A' + 10;
                throw Fail();
            }

            private JSONNode ParseNumber()
            {
                int start = pos;
                bool integral = true;
                if (s[pos] == '-')
                {
                    pos++;
                }
                int digits = SkipDigits();
                if (digits == 0)
                {
                    throw Fail();
                }
                if (pos < s.Length && s[pos] == '.')
                {
                    integral = false;
                    pos++;
                    if (SkipDigits() == 0)
                    {
                        throw Fail();
                    }
                }
                if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E'))
                {
                    integral = false;
                    pos++;
                    if (pos < s.Length && (s[pos] == '+' || s[pos] == '-'))
                    {
                        pos++;
                    }
                    if (SkipDigits() == 0)
                    {
                        throw Fail();
                    }
                }
                string text = s.Substring(start, pos - start);
                long l;
                if (integral && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                {
                    return new JSONNumber(l);
                }
                double d;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    throw Fail();
                }
                return new JSONNumber(d);
            }

            private int SkipDigits()
            {
                int start = pos;
                while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9')
                {
                    pos++;
                }
                return pos - start;
            }
        }
    }
}
