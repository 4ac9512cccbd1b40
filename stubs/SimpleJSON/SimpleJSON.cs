// Stands in for the SimpleJSON library (Bunny83's SimpleJSON, vendored in the Unity project): own parser/writer with the API src calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Stricter than SimpleJSON's own parser: text that is not standard JSON, such as unquoted
        /// words or data after the value, throws FormatException here.
        /// </summary>
        public static JSONNode Parse(string aJSON) => new Reader(aJSON ?? "").Document();

        sealed class Reader
        {
            readonly string s;
            readonly StringBuilder sb = new StringBuilder();
            int p;
            public Reader(string text) { s = text; }

            public JSONNode Document()
            {
                Ws();
                if (p == s.Length) return null;
                var n = Val();
                Ws();
                if (p < s.Length) throw Fail("end of input");
                return n;
            }

            Exception Fail(string what) => new FormatException($"JSON: expected {what} at position {p}");
            void Ws() { while (p < s.Length && (char.IsWhiteSpace(s[p]) || s[p] == '\uFEFF')) p++; }
            bool Eat(char c) { if (p < s.Length && s[p] == c) { p++; return true; } return false; }
            void Expect(char c) { Ws(); if (!Eat(c)) throw Fail("'" + c + "'"); }
            bool Word(string w) { if (string.CompareOrdinal(s, p, w, 0, w.Length) != 0) return false; p += w.Length; return true; }
            void Digits() { int b = p; while (p < s.Length && char.IsAsciiDigit(s[p])) p++; if (p == b) throw Fail("a digit"); }

            JSONNode Val()
            {
                Ws();
                if (p == s.Length) throw Fail("a value");
                char c = s[p];
                if (c == '{')
                {
                    var o = new JSONObject();
                    p++; Ws();
                    if (Eat('}')) return o;
                    do
                    {
                        Ws();
                        if (p == s.Length || s[p] != '"') throw Fail("a key");
                        string k = Str();
                        Expect(':');
                        o[k] = Val();
                        Ws();
                    } while (Eat(','));
                    Expect('}');
                    return o;
                }
                if (c == '[')
                {
                    var a = new JSONArray();
                    p++; Ws();
                    if (Eat(']')) return a;
                    do { a[a.Count] = Val(); Ws(); } while (Eat(','));
                    Expect(']');
                    return a;
                }
                if (c == '"') return new JSONString(Str());
                if (Word("true")) return new JSONBool(true);
                if (Word("false")) return new JSONBool(false);
                if (Word("null")) return new JSONNull();
                if (c != '-' && !char.IsAsciiDigit(c)) throw Fail("a value");
                int start = p;
                Eat('-');
                Digits();
                if (Eat('.')) Digits();
                if (Eat('e') || Eat('E')) { if (!Eat('+')) Eat('-'); Digits(); }
                return new JSONNumber(s.Substring(start, p - start));
            }

            string Str()
            {
                p++;
                sb.Clear();
                while (true)
                {
                    if (p == s.Length) throw Fail("'\"'");
                    char c = s[p++];
                    if (c == '"') return sb.ToString();
                    if (c == '\\')
                    {
                        if (p == s.Length) throw Fail("an escape");
                        switch (c = s[p++])
                        {
                            case '"': case '\\': case '/': break;
                            case 'b': c = '\b'; break;
                            case 'f': c = '\f'; break;
                            case 'n': c = '\n'; break;
                            case 'r': c = '\r'; break;
                            case 't': c = '\t'; break;
                            case 'u':
                                if (p + 4 > s.Length || !ushort.TryParse(s.AsSpan(p, 4), NumberStyles.AllowHexSpecifier, null, out var u)) throw Fail("4 hex digits");
                                c = (char)u; p += 4; break;
                            default: p--; throw Fail("an escape");
                        }
                    }
                    sb.Append(c);
                }
            }
        }
    }

    public abstract class JSONNode
    {
        public string Key { get; internal set; }
        internal virtual List<JSONNode> Items => null;
        public int Count => Items?.Count ?? 0;
        public virtual string Value => "";

        /// <summary>
        /// A missing key gives a JSONNull here, not SimpleJSON's lazy creator, so setting a key on
        /// that result throws instead of adding the missing object to its parent.
        /// </summary>
        public virtual JSONNode this[string aKey] { get => new JSONNull(); set => throw new InvalidOperationException("not a JSON object"); }
        public virtual JSONNode this[int aIndex]
        {
            get => aIndex >= 0 && aIndex < Count ? Items[aIndex] : new JSONNull();
            // Setting by index or key on a node of the wrong kind throws here, whereas
            // SimpleJSON's base node ignores the assignment.
            set => throw new InvalidOperationException("not a JSON array");
        }

        double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        /// <summary>
        /// A value that is neither true nor false counts as true here only when it parses to a
        /// non-zero number, while SimpleJSON treats any non-empty value as true.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out var b) ? b : AsDouble != 0;
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public JSONArray AsArray => this as JSONArray;
        public JSONObject AsObject => this as JSONObject;
        public ValueEnumerator Values => new ValueEnumerator(Items);

        public struct ValueEnumerator
        {
            readonly List<JSONNode> l;
            int i;
            internal ValueEnumerator(List<JSONNode> list) { l = list; i = -1; }
            public JSONNode Current => l[i];
            public bool MoveNext() => l != null && ++i < l.Count;
        }

        internal static JSONNode Own(JSONNode v, string key)
        {
            v ??= new JSONNull();
            v.Key = key;
            return v;
        }

        internal abstract void Write(StringBuilder sb);
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            sb.Append('"');
        }

        static bool IsNull(object o) => o is null || o is JSONNull;

        public static bool operator ==(JSONNode a, object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            if (ReferenceEquals(a, b)) return true;
            if (a.Items != null) return false;
            return b is string s ? a.Value == s : b is JSONNode n && n.Items == null && a.Value == n.Value;
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => IsNull(this) ? 0 : Items != null ? base.GetHashCode() : Value.GetHashCode();

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator float(JSONNode d) => d is null ? 0 : d.AsFloat;
        public static implicit operator int(JSONNode d) => d is null ? 0 : d.AsInt;
        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();
        internal override List<JSONNode> Items => list;

        public override JSONNode this[int aIndex]
        {
            get => base[aIndex];
            set
            {
                value = Own(value, null);
                if (aIndex >= 0 && aIndex < list.Count) list[aIndex] = value; else list.Add(value);
            }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++) list[i].Write(i > 0 ? sb.Append(',') : sb);
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, int> index = new Dictionary<string, int>();
        internal override List<JSONNode> Items => list;

        public override JSONNode this[string aKey]
        {
            get => aKey != null && index.TryGetValue(aKey, out int i) ? list[i] : new JSONNull();
            set
            {
                value = Own(value, aKey);
                if (index.TryGetValue(aKey, out int i)) list[i] = value;
                else { index[aKey] = list.Count; keys.Add(aKey); list.Add(value); }
            }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < list.Count; i++)
            {
                Quote(i > 0 ? sb.Append(',') : sb, keys[i]);
                list[i].Write(sb.Append(':'));
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        readonly string s;
        public JSONString(string aData) { s = aData ?? ""; }
        public override string Value => s;
        internal override void Write(StringBuilder sb) => Quote(sb, s);
    }

    public class JSONNumber : JSONNode
    {
        readonly string text;
        public JSONNumber(double aData) { text = aData.ToString("R", CultureInfo.InvariantCulture); }
        internal JSONNumber(string aText) { text = aText; }
        /// <summary>
        /// Keeps the number's text as parsed, so 1.50 reads back as "1.50", whereas SimpleJSON
        /// stores a double and formats it again.
        /// </summary>
        public override string Value => text;
        internal override void Write(StringBuilder sb) => sb.Append(text);
    }

    public class JSONBool : JSONNode
    {
        readonly bool b;
        public JSONBool(bool aData) { b = aData; }
        public override string Value => b ? "true" : "false";
        internal override void Write(StringBuilder sb) => sb.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        internal override void Write(StringBuilder sb) => sb.Append("null");
    }
}
