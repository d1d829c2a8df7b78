// Stand-in for the SimpleJSON library: a value node (string, or a number / true / false / null kept as its text).
namespace SimpleJSON
{
	public class JSONData : JSONNode
	{
		private string m_Data;
		// Numbers, true, false and null are written without quotes.
		private bool m_Bare;

		public JSONData(string aData)
		{
			m_Data = aData;
		}
		internal JSONData(string aData, bool bare)
		{
			m_Data = aData;
			m_Bare = bare;
		}
		internal static JSONData makeNull() { return new JSONData("null", true); }

		public override string Value
		{
			get { return isNothing() ? "" : m_Data; }
			set { m_Data = value; m_Bare = false; }
		}

		protected override void setNumber(string number)
		{
			m_Data = number;
			m_Bare = true;
		}

		internal override bool isNothing() { return m_Bare && m_Data == "null"; }

		public override string ToString()
		{
			return m_Bare ? m_Data : "\"" + Escape(m_Data) + "\"";
		}
	}
}
