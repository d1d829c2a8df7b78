// Stand-in for the SimpleJSON library: an array node.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this) : m_List[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_List.Add(aItem ?? JSONData.makeNull());
		}

		public override void recycle() { m_List.Clear(); }

		public List<JSONNode>.Enumerator GetEnumerator() { return m_List.GetEnumerator(); }

		public override string ToString()
		{
			var sb = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append(m_List[i].ToString());
			}
			return sb.Append(']').ToString();
		}
	}
}
