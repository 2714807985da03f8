// Stand-in for the SimpleJSON library (namespace SimpleJSON): a JSON tree with forgiving indexers.
// JSON.Parse reads JSON text into JSONNode objects. Reading a key or index that is not there gives a
// "missing" node that compares equal to null, converts to "" / 0, and can itself be indexed, so
// node["a"][0]["b"] never throws; assigning through it creates the objects/arrays on the way.
// JSON null and missing values read as "" (Value) and 0 / false (As*). Numbers keep their original
// text, so long values (ticks, timestamps) survive a round trip without losing digits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[int index]
		{
			// A key or index on a node with no children gives a lazy node here, so chained lookups
			// never throw; the library's base indexers give null instead.
			get { return new JSONLazyCreator(this, null); }
			set { }
		}

		public virtual JSONNode this[string key]
		{
			get { return new JSONLazyCreator(this, key); }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count { get { return 0; } }

		public virtual void Add(string key, JSONNode item) { }

		public void Add(JSONNode item) { Add(null, item); }

		public virtual IEnumerable<JSONNode> Children { get { yield break; } }

		public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { yield break; }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0.0;
			}
			set { Value = value.ToString("R", Inv); }
		}

		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
			set { AsDouble = value; }
		}

		public virtual long AsLong
		{
			get
			{
				long l;
				return long.TryParse(Value, NumberStyles.Integer, Inv, out l) ? l : (long)AsDouble;
			}
			set { Value = value.ToString(Inv); }
		}

		public virtual int AsInt
		{
			get { return (int)AsLong; }
			set { AsLong = value; }
		}

		public virtual bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b))
					return b;
				// Text that is neither true nor false counts as true only when it parses to a
				// non-zero number, so "0" and "" read as false; the library reads any non-empty
				// text as true, "0" included.
				return AsDouble != 0.0;
			}
			set { Value = value ? "true" : "false"; }
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		public JSONObject AsObject { get { return this as JSONObject; } }

		/// <summary>JSON text of this node.</summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			WriteTo(sb);
			return sb.ToString();
		}

		internal abstract void WriteTo(StringBuilder sb);

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		// A JSON null or a missing node counts as null in comparisons.
		static bool IsNullLike(object o)
		{
			return o == null || o is JSONNull || o is JSONLazyCreator;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool an = IsNullLike(a), bn = IsNullLike(b);
			if (an || bn)
				return an && bn;
			return false;
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Only a real null reference gives null here, so a JSON null or a missing node converts to
		/// an empty string; the library tests with its own == and gives null for both.
		/// </summary>
		public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

		public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }
		public static implicit operator JSONNode(int n) { return new JSONNumber(n); }
		public static implicit operator JSONNode(long n) { return new JSONNumber(n); }
		public static implicit operator JSONNode(float n) { return new JSONNumber(n); }
		public static implicit operator JSONNode(double n) { return new JSONNumber(n); }
		public static implicit operator JSONNode(bool b) { return new JSONBool(b); }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get
			{
				if (index < 0 || index >= m_List.Count)
					return new JSONLazyCreator(this, null);
				return m_List[index];
			}
			set
			{
				if (value is null)
					value = new JSONNull();
				if (index < 0 || index >= m_List.Count)
					m_List.Add(value);
				else
					m_List[index] = value;
			}
		}

		public override JSONNode this[string key]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Add(value); }
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string key, JSONNode item)
		{
			if (item is null)
				item = new JSONNull();
			m_List.Add(item);
		}

		public override IEnumerable<JSONNode> Children { get { return m_List; } }

		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (var n in m_List)
				yield return new KeyValuePair<string, JSONNode>(null, n);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				m_List[i].WriteTo(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONObject : JSONNode
	{
		readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		readonly List<string> m_Order = new List<string>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode n;
				if (key != null && m_Dict.TryGetValue(key, out n))
					return n;
				return new JSONLazyCreator(this, key);
			}
			set { Add(key, value); }
		}

		public override JSONNode this[int index]
		{
			get
			{
				if (index < 0 || index >= m_Order.Count)
					return new JSONLazyCreator(this, null);
				return m_Dict[m_Order[index]];
			}
			set
			{
				if (index >= 0 && index < m_Order.Count)
					m_Dict[m_Order[index]] = value ?? new JSONNull();
				else
					Add(null, value);
			}
		}

		public override int Count { get { return m_Order.Count; } }

		public IEnumerable<string> Keys { get { return m_Order; } }

		public override void Add(string key, JSONNode item)
		{
			if (item is null)
				item = new JSONNull();
			if (key == null)
				key = Guid.NewGuid().ToString();
			if (!m_Dict.ContainsKey(key))
				m_Order.Add(key);
			m_Dict[key] = item;
		}

		public override IEnumerable<JSONNode> Children
		{
			get
			{
				foreach (var k in m_Order)
					yield return m_Dict[k];
			}
		}

		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (var k in m_Order)
				yield return new KeyValuePair<string, JSONNode>(k, m_Dict[k]);
		}

		internal override void WriteTo(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Order.Count; i++)
			{
				if (i > 0)
					sb.Append(',');
				WriteString(sb, m_Order[i]);
				sb.Append(':');
				m_Dict[m_Order[i]].WriteTo(sb);
			}
			sb.Append('}');
		}
	}

	/// <summary>The older SimpleJSON name of the object node.</summary>
	public class JSONClass : JSONObject
	{
	}

	public class JSONString : JSONNode
	{
		string m_Data;

		public JSONString(string data) { m_Data = data ?? ""; }

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value ?? ""; }
		}

		internal override void WriteTo(StringBuilder sb) { WriteString(sb, m_Data); }
	}

	/// <summary>
	/// Keeps the number's text where the library keeps a double, so long values beyond double
	/// precision keep every digit here but lose them there.
	/// </summary>
	public class JSONNumber : JSONNode
	{
		// The number's text, in invariant form, kept exactly as parsed or written.
		string m_Text;

		public JSONNumber(double n) { m_Text = n.ToString("R", CultureInfo.InvariantCulture); }
		public JSONNumber(long n) { m_Text = n.ToString(CultureInfo.InvariantCulture); }
		internal JSONNumber(string text) { m_Text = text; }

		public override string Value
		{
			get { return m_Text; }
			set
			{
				double d;
				if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					m_Text = value.Trim();
			}
		}

		internal override void WriteTo(StringBuilder sb)
		{
			double d;
			// NaN / Infinity are not JSON numbers.
			if (double.TryParse(m_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && !double.IsFinite(d))
				sb.Append("null");
			else
				sb.Append(m_Text);
		}
	}

	public class JSONBool : JSONNode
	{
		bool m_Data;

		public JSONBool(bool data) { m_Data = data; }

		public override string Value
		{
			get { return m_Data ? "true" : "false"; }
			set
			{
				bool b;
				if (bool.TryParse(value, out b))
					m_Data = b;
			}
		}

		public override bool AsBool
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		internal override void WriteTo(StringBuilder sb) { sb.Append(m_Data ? "true" : "false"); }
	}

	/// <summary>
	/// Value stays "" in this stub; the library's JSON null reads as the text "null".
	/// </summary>
	public class JSONNull : JSONNode
	{
		internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
	}

	/// <summary>
	/// What an indexer gives for a key or index that is not there. It reads as empty; assigning to it
	/// (or through it) puts a real node into the parent under that key, or at the end of an array.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		readonly JSONNode m_Parent;
		readonly string m_Key;
		JSONNode m_Made;

		public JSONLazyCreator(JSONNode parent, string key)
		{
			m_Parent = parent;
			m_Key = key;
		}

		// Puts node into the parent in this creator's place (once), making a missing parent first.
		JSONNode Set(JSONNode node)
		{
			if (m_Made is not null)
				return m_Made;
			m_Made = node;
			JSONNode parent = m_Parent;
			if (parent is JSONLazyCreator lazy)
				parent = lazy.Set(m_Key != null ? new JSONObject() : (JSONNode)new JSONArray());
			parent.Add(m_Key, node);
			return node;
		}

		public override JSONNode this[int index]
		{
			get { return m_Made is not null ? m_Made[index] : new JSONLazyCreator(this, null); }
			set { (m_Made ?? Set(new JSONArray()))[index] = value; }
		}

		public override JSONNode this[string key]
		{
			get { return m_Made is not null ? m_Made[key] : new JSONLazyCreator(this, key); }
			set { (m_Made ?? Set(new JSONObject()))[key] = value; }
		}

		public override void Add(string key, JSONNode item)
		{
			(m_Made ?? Set(key != null ? new JSONObject() : (JSONNode)new JSONArray())).Add(key, item);
		}

		internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
	}

	public static class JSON
	{
		/// <summary>
		/// Reads JSON text. Empty text gives null; text that is not JSON throws a FormatException.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null || aJSON.Trim().Length == 0)
				return null;
			var r = new Reader(aJSON);
			JSONNode node = r.ReadValue();
			r.SkipSpace();
			if (r.Pos != aJSON.Length)
				throw r.Error("unexpected text after the value");
			return node;
		}

		class Reader
		{
			readonly string m_S;
			public int Pos;

			public Reader(string s) { m_S = s; }

			public FormatException Error(string what)
			{
				return new FormatException("JSON Parse: " + what + " at " + Pos);
			}

			public void SkipSpace()
			{
				while (Pos < m_S.Length && char.IsWhiteSpace(m_S[Pos]))
					Pos++;
			}

			char Peek()
			{
				SkipSpace();
				if (Pos >= m_S.Length)
					throw Error("unexpected end");
				return m_S[Pos];
			}

			void Expect(char c)
			{
				if (Peek() != c)
					throw Error("expected '" + c + "'");
				Pos++;
			}

			public JSONNode ReadValue()
			{
				char c = Peek();
				if (c == '{')
					return ReadObject();
				if (c == '[')
					return ReadArray();
				if (c == '"')
					return new JSONString(ReadString());
				if (c == '-' || (c >= '0' && c <= '9'))
					return ReadNumber();
				if (Word("true"))
					return new JSONBool(true);
				if (Word("false"))
					return new JSONBool(false);
				if (Word("null"))
					return new JSONNull();
				// Anything that is not a JSON value throws here; the library's reader turns an
				// unquoted token into a string instead, and takes true, false and null in any
				// letter case.
				throw Error("unexpected character '" + c + "'");
			}

			bool Word(string w)
			{
				if (string.CompareOrdinal(m_S, Pos, w, 0, w.Length) != 0)
					return false;
				Pos += w.Length;
				return true;
			}

			JSONNode ReadObject()
			{
				var obj = new JSONObject();
				Expect('{');
				if (Peek() == '}')
				{
					Pos++;
					return obj;
				}
				while (true)
				{
					if (Peek() != '"')
						throw Error("expected a key");
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadValue());
					char c = Peek();
					Pos++;
					if (c == '}')
						return obj;
					if (c != ',')
						throw Error("expected ',' or '}'");
				}
			}

			JSONNode ReadArray()
			{
				var arr = new JSONArray();
				Expect('[');
				if (Peek() == ']')
				{
					Pos++;
					return arr;
				}
				while (true)
				{
					arr.Add(ReadValue());
					char c = Peek();
					Pos++;
					if (c == ']')
						return arr;
					if (c != ',')
						throw Error("expected ',' or ']'");
				}
			}

			string ReadString()
			{
				Expect('"');
				var sb = new StringBuilder();
				while (true)
				{
					if (Pos >= m_S.Length)
						throw Error("unterminated string");
					char c = m_S[Pos++];
					if (c == '"')
						return sb.ToString();
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					if (Pos >= m_S.Length)
						throw Error("unterminated string");
					char e = m_S[Pos++];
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
							int code;
							if (Pos + 4 > m_S.Length || !int.TryParse(m_S.Substring(Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
								throw Error("bad \\u escape");
							sb.Append((char)code);
							Pos += 4;
							break;
						default: throw Error("bad escape");
					}
				}
			}

			JSONNode ReadNumber()
			{
				int start = Pos;
				while (Pos < m_S.Length && "+-0123456789.eE".IndexOf(m_S[Pos]) >= 0)
					Pos++;
				string text = m_S.Substring(start, Pos - start);
				double d;
				if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					throw Error("bad number '" + text + "'");
				return new JSONNumber(text);
			}
		}
	}
}
