// A simple script to either parse JSON to use the nodes or create
// a JSON string from your nodes.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	/// <summary>
	/// Ordered list node. String keys are ignored, so Add(key, item) and this[key] = item both
	/// append.
	/// </summary>
	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();
		
		public JSONArray()
		    :base() { }
		
		public override JSONNode this[int aIndex] 
		{ 
			get 
			{ 
				// Out-of-range reads, negative ones included, return a JSONLazyCreator instead of
				// throwing, so arr[5] on a three-item array compares equal to null.
				if(aIndex<0 || aIndex>=m_List.Count)
					return new JSONLazyCreator(this);
				return  m_List[aIndex];
			}
			set 
			{ 
				// Out-of-range writes append rather than extend the list: arr[10] = x on three
				// items stores x at index 3.
				if(aIndex<0 || aIndex >= m_List.Count)			
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}
		
		public override JSONNode this[string aKey] 
		{ 
			get { return new JSONLazyCreator(this); }
			set { m_List.Add(value); }
		}
		
		public override int Count
		{
			get { return m_List.Count; }
		}
		
		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem);
		}
		
		public override JSONNode Remove(int aIndex) 
		{
			if (aIndex<0 || aIndex >= m_List.Count)
				return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}
		
		/// <summary>
		/// Removes by reference through JSONNode.Equals, and returns aNode even when it was not in
		/// the list.
		/// </summary>
		public override JSONNode Remove (JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}
		
		/// <summary>
		/// Yields straight from the list, so adding or removing items during the enumeration makes
		/// List throw InvalidOperationException.
		/// </summary>
		public override IEnumerable<JSONNode> Childs {
			get 
			{
				foreach(JSONNode N in m_List)
					yield return N; 
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			foreach(JSONNode N in m_List)
				yield return N; 
		}
		
		/// <summary>
		/// The comma is added once tmp is longer than the two-character "[ " prefix, which is
		/// before every item except the first.
		/// </summary>
		public override string ToString()
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += N.ToString();
			}
			tmp += " ]";
			return tmp;
		}
		
		public override string ToString(string aPrefix)
		{
			string tmp = "[ ";
			foreach (JSONNode N in m_List)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += N.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "]";
			return tmp;
		}

		/// <summary>
		/// Binary layout: a tag byte, an Int32 item count, then each item's own encoding in order.
		/// </summary>
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Array);
			aWriter.Write(m_List.Count);
			for(int i = 0; i < m_List.Count; i++)
			{
				m_List[i].Serialize(aWriter);
			}
		}
	}
	// End of JSONArray
	
	public class JSONClass : JSONNode, IEnumerable
	{
		/// <summary>
		/// Positional indexes use Dictionary enumeration order, which .NET does not promise to
		/// match insertion order.
		/// </summary>
		private Dictionary<string,JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		
		public JSONClass()
		    :base() { }
		
		public override JSONNode this[string aKey] 
		{ 
			get {
				// Missing keys read as a JSONLazyCreator, so obj["a"]["b"] on absent keys gives a
				// node equal to null instead of throwing.
				if(m_Dict.ContainsKey(aKey))
					return m_Dict[aKey];
				return new JSONLazyCreator(this, aKey);
			}
			set {
				if(m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = value;
				else
					m_Dict.Add(aKey,value);
			}
		}

		/// <summary>
		/// Positional access walks the dictionary with ElementAt, so its cost grows with aIndex.
		/// Unlike JSONArray, an out-of-range read returns a real null, and an out-of-range write is
		/// ignored.
		/// </summary>
		public override JSONNode this[int aIndex] 
		{ 
			get { 
				if(aIndex<0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set { 
				if(aIndex<0 || aIndex >= m_Dict.Count)
					return;
				string key = m_Dict.ElementAt(aIndex).Key;
				m_Dict[key] = value;
			}
		}
		
		public override int Count
		{
			get { return m_Dict.Count; }
		}
		
		/// <summary>
		/// A duplicate key overwrites, so parsing {"a":1,"a":2} keeps 2. A null or empty key is
		/// replaced by a new GUID string, so a parsed {"":1} ends up under a random key.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			if (!string.IsNullOrEmpty(aKey))
			{
				if (m_Dict.ContainsKey(aKey))
					m_Dict[aKey] = aItem;
				else
					m_Dict.Add(aKey, aItem);
			}
			else
				m_Dict.Add(Guid.NewGuid().ToString(), aItem);
		}

		public override JSONNode Remove (string aKey)
		{
			if (!m_Dict.ContainsKey(aKey))
				return null;
			JSONNode tmp = m_Dict[aKey];
			m_Dict.Remove(aKey);
			return tmp;
		}
		
		public override JSONNode Remove (int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count)
				return null;
			var item = m_Dict.ElementAt(aIndex);
			m_Dict.Remove(item.Key);
			return item.Value;
		}
		
		/// <summary>
		/// Finds the first entry whose value is aNode by reference. First throws when nothing
		/// matches, and the catch turns that into null.
		/// </summary>
		public override JSONNode Remove (JSONNode aNode)
		{
			try
			{
				var item = m_Dict.Where(k => k.Value == aNode).First();
				m_Dict.Remove(item.Key);
				return aNode;
			}
			catch
			{
				return null;
			}
		}

		public override IEnumerable<JSONNode> Childs { 
			get {
				foreach(KeyValuePair<string,JSONNode> N in m_Dict)
					yield return N.Value;
			}
		}

		/// <summary>
		/// Unlike Childs, this yields KeyValuePair&lt;string,JSONNode&gt; entries, so a foreach
		/// over the object sees the keys too.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			foreach(KeyValuePair<string,JSONNode> N in m_Dict)
				yield return N;
		}

		/// <summary>
		/// The separator test passes only once tmp is longer than the one-character "{", which is
		/// after the first entry, so commas fall only between entries.
		/// </summary>
		public override string ToString()
		{
			string tmp = "{";
			foreach (KeyValuePair<string,JSONNode> N in m_Dict)
			{
				if (tmp.Length > 2)
					tmp += ", ";
				tmp += "\"" + Escape(N.Key) + "\":" + N.Value.ToString();
			}
			tmp += "}";
			return tmp;
		}
		
		public override string ToString(string aPrefix)
		{
			string tmp = "{ ";
			foreach (KeyValuePair<string,JSONNode> N in m_Dict)
			{
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "}";
			return tmp;
		}

		/// <summary>
		/// Layout: a tag byte, an Int32 count, then for each entry its key as a length-prefixed
		/// BinaryWriter string followed by its value.
		/// </summary>
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach(string K in m_Dict.Keys)
			{
				aWriter.Write(K);
				m_Dict[K].Serialize(aWriter);
			}
		}
	}
	// End of JSONClass
	
	public class JSONData : JSONNode
	{
		/// <summary>
		/// Every scalar is kept as text. The typed constructors store the invariant-culture text
		/// through the As* setters, so new JSONData(1.5f) holds "1.5".
		/// </summary>
		private string m_Data;
		
		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public JSONData(float aData)
		{
			AsFloat = aData;
		}
		
		public JSONData(double aData)
		{
			AsDouble = aData;
		}

		public JSONData(bool aData)
		{
			AsBool = aData;
		}
		
		public JSONData(int aData)
		{
			AsInt = aData;
		}

		public override string Value { 
			get { return m_Data; } 
			set { 
				m_Data = value;
			} 
		}
		
		/// <summary>
		/// Always quoted, so numbers and true/false/null written back out become JSON strings: a
		/// parsed 42 prints as "42".
		/// </summary>
		public override string ToString()
		{
			return "\"" + Escape(m_Data) + "\"";
		}
		
		public override string ToString(string aPrefix)
		{
			return "\"" + Escape(m_Data) + "\"";
		}

		/// <summary>
		/// Chooses the first binary type whose text round-trips exactly. "42" becomes AsInt 42 and
		/// then "42", which matches, so it is written as IntValue. "4.5" fails the int test (0
		/// becomes "0") and passes the float test. "true" passes through to AsBool, which writes
		/// "true" again and matches. "True" comes back as "true", which differs, so it is written
		/// as a plain string.
		/// </summary>
		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			var tmp = new JSONData("");
			
			tmp.AsInt = AsInt;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.IntValue);
				aWriter.Write(AsInt);
				return;
			}
			tmp.AsFloat = AsFloat;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.FloatValue);
				aWriter.Write(AsFloat);
				return;
			}
			tmp.AsDouble = AsDouble;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.DoubleValue);
				aWriter.Write(AsDouble);
				return;
			}
			
			tmp.AsBool = AsBool;
			if (tmp.m_Data == this.m_Data)
			{
				aWriter.Write((byte)JSONBinaryTag.BoolValue);
				aWriter.Write(AsBool);
				return;
			}
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}
	// End of JSONData
	
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
            return JSONNode.Parse(aJSON);
		}
	}

	/// <summary>
	/// Base node whose members all fall back to defaults (null children, empty Value, zero Count,
	/// writes that do nothing). Code can therefore index and convert any node without checking its
	/// type.
	/// </summary>
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }

		public virtual JSONNode this[string aKey] { get { return null; } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return null; }

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public override string ToString()
		{
			return "JSONNode";
		}

		public virtual string ToString(string aPrefix)
		{
			return ToString();
		}

		public virtual void Serialize(System.IO.BinaryWriter aWriter) { }

		/// <summary>
		/// A failed parse returns 0, because TryParse sets v to 0, so "4.5" and "abc" both read as
		/// 0. NumberStyles.Integer rejects the decimal point.
		/// </summary>
		public virtual int AsInt
		{
			get
			{
				int v = 0;
				int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
				return v;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v = 0.0f;
				float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
				return v;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v = 0.0;
				double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
				return v;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// bool.TryParse ignores case and surrounding spaces but accepts only the words true and
		/// false, so "1" reads as false.
		/// </summary>
		public virtual bool AsBool
		{
			get
			{
				bool v = false;
				bool.TryParse(Value, out v);
				return v;
			}
			set { Value = value ? "true" : "false"; }
		}

		public override bool Equals(object obj)
		{
			return System.Object.ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Null-equality covers missing values: a null reference equals null or any
		/// JSONLazyCreator, and a lazy creator's Equals accepts null, so node["missing"] == null
		/// holds. All other nodes compare by reference.
		/// </summary>
		public static bool operator ==(JSONNode a, object b)
		{
			if (System.Object.ReferenceEquals(a, null))
				return b == null || b is JSONLazyCreator;
			return a.Equals(b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Missing values convert to null rather than to the lazy creator's empty Value, because
		/// the d == null test treats them as null.
		/// </summary>
		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		internal static string Escape(string aText)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\"': result.Append("\\\""); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					case '\t': result.Append("\\t"); break;
					case '\b': result.Append("\\b"); break;
					case '\f': result.Append("\\f"); break;
					default:
						if (c < ' ')
							result.Append("\\u").Append(((int)c).ToString("x4"));
						else
							result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Reads one JSON value (object, array, string, number, true, false or null) filling the whole
		/// text. Numbers and literals are kept as their text in a JSONData. Malformed text throws a
		/// FormatException naming the position.
		/// </summary>
		public static JSONNode Parse(string aJSON)
		{
			// Empty or whitespace-only text throws "value expected".
			int i = 0;
			JSONNode result = ParseValue(aJSON, ref i);
			SkipWhiteSpace(aJSON, ref i);
			if (i < aJSON.Length)
				throw Error(aJSON, i, "unexpected text after the value");
			return result;
		}

		/// <summary>
		/// Recursive descent over the shared cursor i: each call consumes one value and leaves i
		/// just past it, so recursion depth equals nesting depth.
		/// </summary>
		private static JSONNode ParseValue(string aJSON, ref int i)
		{
			SkipWhiteSpace(aJSON, ref i);
			if (i >= aJSON.Length)
				throw Error(aJSON, i, "value expected");

			char c = aJSON[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				SkipWhiteSpace(aJSON, ref i);
				if (i < aJSON.Length && aJSON[i] == '}')
				{
					i++;
					return obj;
				}
				while (true)
				{
					SkipWhiteSpace(aJSON, ref i);
					// Keys must be quoted strings, so a trailing comma as in {"a":1,} fails here
					// with "key string expected".
					if (i >= aJSON.Length || aJSON[i] != '"')
						throw Error(aJSON, i, "key string expected");
					string key = ParseString(aJSON, ref i);
					SkipWhiteSpace(aJSON, ref i);
					if (i >= aJSON.Length || aJSON[i] != ':')
						throw Error(aJSON, i, "':' expected");
					i++;
					obj.Add(key, ParseValue(aJSON, ref i));
					if (EndOfList(aJSON, ref i, '}'))
						return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				SkipWhiteSpace(aJSON, ref i);
				if (i < aJSON.Length && aJSON[i] == ']')
				{
					i++;
					return arr;
				}
				while (true)
				{
					// A trailing comma as in [1,] brings ParseValue to "]", where it scans an
					// empty token and fails with "value expected".
					arr.Add(null, ParseValue(aJSON, ref i));
					if (EndOfList(aJSON, ref i, ']'))
						return arr;
				}
			}
			if (c == '"')
				return new JSONData(ParseString(aJSON, ref i));

			// Bare tokens are scanned greedily over letters, digits, "-", "+" and ".", then
			// accepted only as true, false, null or a number. So null becomes JSONData("null"), a
			// text value rather than a null node.
			int start = i;
			while (i < aJSON.Length && (char.IsLetterOrDigit(aJSON[i]) || aJSON[i] == '-' || aJSON[i] == '+' || aJSON[i] == '.'))
				i++;
			string token = aJSON.Substring(start, i - start);
			if (token == "true" || token == "false" || token == "null" || IsNumber(token))
				return new JSONData(token);
			throw Error(aJSON, start, "value expected");
		}

		/// <summary>
		/// Three tests. The first character must be "-" or a digit, so +1 and .5 fail. Trim strips
		/// only from the ends, so any other character leaves a remainder. Finally double.TryParse
		/// must succeed, so 1.2.3 fails while 1e5 and 01 pass.
		/// </summary>
		private static bool IsNumber(string token)
		{
			double number;
			return token.Length > 0 && (token[0] == '-' || char.IsDigit(token[0]))
				&& token.Trim("0123456789+-.eE".ToCharArray()).Length == 0
				&& double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		/// <summary>
		/// After an element: true at the closing bracket, false at a comma; anything else throws.
		/// </summary>
		private static bool EndOfList(string aJSON, ref int i, char close)
		{
			SkipWhiteSpace(aJSON, ref i);
			if (i < aJSON.Length && aJSON[i] == close)
			{
				i++;
				return true;
			}
			if (i < aJSON.Length && aJSON[i] == ',')
			{
				i++;
				return false;
			}
			throw Error(aJSON, i, "',' or '" + close + "' expected");
		}

		/// <summary>
		/// Called with i on the opening quote and returns with i just past the closing quote. Text
		/// that ends before a closing quote, including a trailing lone backslash, throws
		/// "unterminated string".
		/// </summary>
		private static string ParseString(string aJSON, ref int i)
		{
			StringBuilder result = new StringBuilder();
			i++;
			while (i < aJSON.Length)
			{
				char c = aJSON[i++];
				if (c == '"')
					return result.ToString();
				if (c != '\\')
				{
					result.Append(c);
					continue;
				}
				if (i >= aJSON.Length)
					break;
				char e = aJSON[i++];
				switch (e)
				{
					case '"': result.Append('"'); break;
					case '\\': result.Append('\\'); break;
					case '/': result.Append('/'); break;
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case 'u':
						int code;
						if (i + 4 > aJSON.Length || !int.TryParse(aJSON.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							throw Error(aJSON, i - 2, "bad \\u escape");
						result.Append((char)code);
						i += 4;
						break;
					default:
						throw Error(aJSON, i - 2, "bad escape");
				}
			}
			throw Error(aJSON, i, "unterminated string");
		}

		private static void SkipWhiteSpace(string aJSON, ref int i)
		{
			while (i < aJSON.Length && char.IsWhiteSpace(aJSON[i]))
				i++;
		}

		/// <summary>
		/// Returns the exception for the caller to throw. The position is the 0-based character
		/// index into aJSON.
		/// </summary>
		private static FormatException Error(string aJSON, int i, string message)
		{
			return new FormatException("JSON parse error at " + i + ": " + message);
		}
	}

	/// <summary>
	/// Stands for a missing key or index of aNode. It compares equal to null and reads as empty.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		/// <summary>
		/// The constructors keep neither argument, and the setters and Add are JSONNode's
		/// do-nothing versions, so writes through a lazy creator are discarded.
		/// </summary>
		public JSONLazyCreator(JSONNode aNode)
		{
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
		}

		/// <summary>
		/// Chained lookups stay lazy: obj["a"][0]["b"] on missing data still gives a node equal to
		/// null.
		/// </summary>
		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
		}

		/// <summary>
		/// Accepting null here is what lets the == operator treat a lazy creator as null.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj == null || System.Object.ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return "";
		}

		public override string ToString(string aPrefix)
		{
			return "";
		}
	}
}
