using System;
using System.IO;
using System.Text;

namespace GarnoVik.MemStream
{
	/// <summary>
	/// Binary buffer of values written and read back in the same order. As text (in a replay's
	/// JSON) the buffer is base64.
	/// </summary>
	public class TMemoryStream
	{
		protected MemoryStream stream;
		protected BinaryWriter writer;
		protected BinaryReader reader;

		public TMemoryStream()
		{
			stream = new MemoryStream();
			writer = new BinaryWriter(stream);
			reader = new BinaryReader(stream);
		}

		public TMemoryStream(string textData)
		{
			stream = new MemoryStream(Convert.FromBase64String(textData));
			writer = new BinaryWriter(stream);
			reader = new BinaryReader(stream);
		}

		public void WriteInt(int value) { writer.Write(value); }
		public void WriteFloat(float value) { writer.Write(value); }
		public void WriteString(string value) { writer.Write(value); }

		public int ReadInt() { return reader.ReadInt32(); }
		public float ReadFloat() { return reader.ReadSingle(); }
		public string ReadString() { return reader.ReadString(); }

		/// <summary>
		/// Reads the value recorded at this point and compares it with the current one; a
		/// difference is written to log. True when they match.
		/// </summary>
		public bool LogAssertValue(int current, string label, StringBuilder log)
		{
			return logAssert(ReadInt(), current, label, log);
		}

		public bool LogAssertValue(float current, string label, StringBuilder log)
		{
			return logAssert(ReadFloat(), current, label, log);
		}

		public bool LogAssertValue(string current, string label, StringBuilder log)
		{
			return logAssert(ReadString(), current, label, log);
		}

		private static bool logAssert<T>(T recorded, T current, string label, StringBuilder log)
		{
			if (Equals(recorded, current))
				return true;
			log.Append(label).Append(": recorded ").Append(recorded).Append(", now ").Append(current).AppendLine();
			return false;
		}

		public void saveToBinary(string path)
		{
			File.WriteAllBytes(path, stream.ToArray());
		}
	}
}
