// Stand-in for the SimpleJSON library: what a missing key or index gives; it equals null and becomes
// an object, an array or a value in its parent the first time something is stored through it.
namespace SimpleJSON
{
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;
		private JSONNode m_Made;

		public JSONLazyCreator(JSONNode aNode, string aKey = null)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private T set<T>(T aVal) where T : JSONNode
		{
			m_Node.Add(m_Key, aVal);
			m_Made = aVal;
			return aVal;
		}
		private JSONClass obj() { return m_Made as JSONClass ?? set(new JSONClass()); }
		private JSONArray arr() { return m_Made as JSONArray ?? set(new JSONArray()); }

		public override JSONNode this[int aIndex]
		{
			get { return m_Made != null ? m_Made[aIndex] : new JSONLazyCreator(this); }
			set { arr()[aIndex] = value; }
		}
		public override JSONNode this[string aKey]
		{
			get { return m_Made != null ? m_Made[aKey] : new JSONLazyCreator(this, aKey); }
			set { obj()[aKey] = value; }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) arr().Add(aItem);
			else obj().Add(aKey, aItem);
		}

		public override JSONArray AsArray { get { return arr(); } }
		public override JSONClass AsObject { get { return obj(); } }

		public override string Value
		{
			get { return m_Made != null ? m_Made.Value : ""; }
			set { set(new JSONData(value)); }
		}
		public override int Count { get { return m_Made != null ? m_Made.Count : 0; } }

		protected override void setNumber(string number) { set(new JSONData(number, true)); }

		internal override bool isNothing() { return m_Made == null || m_Made.isNothing(); }

		public override string ToString() { return m_Made != null ? m_Made.ToString() : ""; }
	}
}
