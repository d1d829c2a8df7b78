// Stand-in for the SimpleJSON library: the text parser (lenient like the original: bare keys and values are allowed).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	internal class JSONParser
	{
		private readonly string s;
		private int pos;

		public JSONParser(string text)
		{
			s = text ?? "";
		}

		public JSONNode parseRoot()
		{
			skipWhite();
			if (pos >= s.Length) return null;
			return parseValue();
		}

		private void skipWhite()
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		}

		private JSONNode parseValue()
		{
			skipWhite();
			if (pos >= s.Length) throw new FormatException("JSON Parse: unexpected end of text");
			char c = s[pos];
			if (c == '{') return parseObject();
			if (c == '[') return parseArray();
			if (c == '"') return new JSONData(parseString());
			return new JSONData(parseBare(), true);
		}

		private JSONClass parseObject()
		{
			var obj = new JSONClass();
			pos++;
			skipWhite();
			if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
			while (true)
			{
				skipWhite();
				string key = pos < s.Length && s[pos] == '"' ? parseString() : parseBare();
				skipWhite();
				expect(':');
				obj.Add(key, parseValue());
				skipWhite();
				if (pos < s.Length && s[pos] == ',') { pos++; continue; }
				expect('}');
				return obj;
			}
		}

		private JSONArray parseArray()
		{
			var arr = new JSONArray();
			pos++;
			skipWhite();
			if (pos < s.Length && s[pos] == ']') { pos++; return arr; }
			while (true)
			{
				arr.Add(parseValue());
				skipWhite();
				if (pos < s.Length && s[pos] == ',') { pos++; continue; }
				expect(']');
				return arr;
			}
		}

		private void expect(char c)
		{
			if (pos >= s.Length || s[pos] != c)
				throw new FormatException("JSON Parse: '" + c + "' expected at " + pos);
			pos++;
		}

		private string parseBare()
		{
			int start = pos;
			while (pos < s.Length && s[pos] != ',' && s[pos] != '}' && s[pos] != ']' && s[pos] != ':') pos++;
			return s.Substring(start, pos - start).Trim();
		}

		private string parseString()
		{
			pos++;
			var sb = new StringBuilder();
			while (true)
			{
				if (pos >= s.Length) throw new FormatException("JSON Parse: unterminated string");
				char c = s[pos++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (pos >= s.Length) throw new FormatException("JSON Parse: unterminated string");
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber));
						pos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}
