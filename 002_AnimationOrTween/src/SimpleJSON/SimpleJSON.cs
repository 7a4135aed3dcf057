// A simple script to either parse JSON to use the nodes or create
// a JSON string from your nodes.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SimpleJSON
{
	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();
		
		public JSONArray()
		    :base() { }
		
		public override JSONNode this[int aIndex] 
		{ 
			get 
			{ 
				// An out-of-range read returns a lazy node tied to this array instead of throwing,
				// so chained reads on missing entries do not fail.
				if(aIndex<0 || aIndex>=m_List.Count)
					return new JSONLazyCreator(this);
				return  m_List[aIndex];
			}
			set 
			{ 
				// An out-of-range write, including a negative index, appends instead of placing at
				// that index. On a two-element array, arr[5] = x puts x at index 2.
				if(aIndex<0 || aIndex >= m_List.Count)			
					m_List.Add(value);
				else
					m_List[aIndex] = value;
			}
		}
		
		public override JSONNode this[string aKey] 
		{ 
			get { return new JSONLazyCreator(this); }
			// The key is ignored and the value is appended.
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
		/// Returns the argument even when it was not in the list.
		/// </summary>
		public override JSONNode Remove (JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}
		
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
				// "[ " is two characters, so the length first exceeds 3 after the first element.
				// Only the later elements get a separator.
				if (tmp.Length > 3)
					tmp += ", ";
				tmp += "\n" + aPrefix + "   ";
				tmp += N.ToString(aPrefix+"   ");
			}
			tmp += "\n" + aPrefix + "]";
			return tmp;
		}

		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			// Layout: tag byte, Int32 element count, then each child in list order.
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
		private Dictionary<string,JSONNode> m_Dict = new Dictionary<string, JSONNode>();
		
		public JSONClass()
		    :base() { }
		
		public override JSONNode this[string aKey] 
		{ 
			get {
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

		public override JSONNode this[int aIndex] 
		{ 
			get { 
				// Positional access walks the dictionary's enumeration order with ElementAt, so
				// each call is linear. Out of range it returns null, not a lazy node.
				if(aIndex<0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set { 
				// An out-of-range positional write is silently ignored.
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
		
		public override void Add(string aKey, JSONNode aItem)
		{
			// A null or empty key is stored under a fresh GUID, so the item is kept and never
			// overwrites another entry.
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
		
		public override JSONNode Remove (JSONNode aNode)
		{
			try
			{
				// First throws when no value compares equal to aNode, and the catch turns that
				// into a null result. Only the first matching entry is removed.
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

		public IEnumerator GetEnumerator()
		{
			foreach(KeyValuePair<string,JSONNode> N in m_Dict)
				yield return N;
		}

		public override string ToString()
		{
			string tmp = "{";
			foreach (KeyValuePair<string,JSONNode> N in m_Dict)
			{
				// The string starts as "{", and any appended pair makes it longer than 2, so every
				// pair but the first gets a leading separator.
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

		public override void Serialize (System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			// Layout: tag byte, Int32 entry count, then for each entry a length-prefixed key
			// followed by its value.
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
		/// The value is always quoted, even when it holds a number or a bool.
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
		/// Picks the narrowest binary tag whose conversion reproduces the stored text exactly. It
		/// tries int, then float, then double, then bool, so a whole number is written as an int.
		/// Text that matches none of them is written as a string.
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

    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { throw null; } set { } }
        public virtual JSONNode this[string aKey] { get { throw null; } set { } }
        public virtual string Value { get { throw null; } set { } }
        public virtual int Count { get { throw null; } }
        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual JSONNode Remove(string aKey) { throw null; }
        public virtual JSONNode Remove(int aIndex) { throw null; }
        public virtual JSONNode Remove(JSONNode aNode) { throw null; }
        public virtual IEnumerable<JSONNode> Childs { get { throw null; } }
        public virtual string ToString(string aPrefix) { throw null; }
        public virtual void Serialize(System.IO.BinaryWriter aWriter) { }
        public virtual int AsInt { get { throw null; } set { } }
        public virtual float AsFloat { get { throw null; } set { } }
        public virtual double AsDouble { get { throw null; } set { } }
        public virtual bool AsBool { get { throw null; } set { } }
        internal static string Escape(string aText) { throw null; }
        public static JSONNode Parse(string aJSON) { throw null; }
        public static implicit operator string(JSONNode d) { throw null; }
    }
    internal class JSONLazyCreator : JSONNode
    {
        public JSONLazyCreator(JSONNode aNode) { }
        public JSONLazyCreator(JSONNode aNode, string aKey) { }
    }
}
