// Stand-in for the SimpleJSON library: an object node (keys in insertion order).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode n;
				return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey);
			}
			set { m_Dict[aKey] = value ?? JSONData.makeNull(); }
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict.ElementAt(aIndex).Value; }
			set
			{
				if (aIndex >= 0 && aIndex < m_Dict.Count)
					m_Dict[m_Dict.ElementAt(aIndex).Key] = value;
			}
		}

		public override int Count { get { return m_Dict.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			// Only a null key gets a generated Guid key here. SimpleJSON's JSONClass does the same
			// for an empty key too, whereas this stub stores that entry under "".
			m_Dict[aKey ?? System.Guid.NewGuid().ToString()] = aItem ?? JSONData.makeNull();
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode n;
			if (!m_Dict.Remove(aKey, out n)) return null;
			return n;
		}

		public override void recycle() { m_Dict.Clear(); }

		public Dictionary<string, JSONNode>.Enumerator GetEnumerator() { return m_Dict.GetEnumerator(); }

		public override string ToString()
		{
			var sb = new StringBuilder("{");
			bool first = true;
			foreach (var p in m_Dict)
			{
				if (!first) sb.Append(',');
				first = false;
				sb.Append('"').Append(Escape(p.Key)).Append("\":").Append(p.Value.ToString());
			}
			return sb.Append('}').ToString();
		}
	}
}
