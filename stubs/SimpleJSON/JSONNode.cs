// Stand-in for the SimpleJSON library: the common node type (values are strings, missing keys give a lazy node).
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		// Nothing is pooled here: recycling only lets go of the children.
		public virtual void recycle() { }

		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public virtual int AsInt
		{
			get
			{
				int v;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
				return (int)AsDouble;
			}
			set { setNumber(value.ToString(CultureInfo.InvariantCulture)); }
		}
		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
			set { setNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}
		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
			set { setNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}
		public virtual byte AsByte
		{
			get { return (byte)AsInt; }
			set { setNumber(value.ToString(CultureInfo.InvariantCulture)); }
		}

		protected virtual void setNumber(string number) { }

		public static implicit operator JSONNode(string s)
		{
			return s == null ? JSONData.makeNull() : new JSONData(s);
		}

		public static explicit operator string(JSONNode d)
		{
			return ReferenceEquals(d, null) ? null : d.Value;
		}

		// A node that is not there (a lazy node or a JSON null) compares equal to null.
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (b == null) return a.isNothing();
			if (ReferenceEquals(a, null)) return b is JSONNode && ((JSONNode)b).isNothing();
			return false;
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal virtual bool isNothing() { return false; }

		public static JSONNode Parse(string aJSON, bool pooled = true)
		{
			return new JSONParser(aJSON).parseRoot();
		}

		internal static string Escape(string aText)
		{
			var sb = new StringBuilder(aText.Length + 2);
			foreach (char c in aText)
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
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
