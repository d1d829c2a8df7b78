using System;
using GarnoVik.MemStream;

namespace GarnoVik.Replay
{
	/// <summary>
	/// The per-frame replay buffer; as text it is the base64 of the written bytes.
	/// </summary>
	public class ReplayMemoryStream : TMemoryStream
	{
		public ReplayMemoryStream()
		{
		}

		public ReplayMemoryStream(string textData) : base(textData)
		{
		}

		public void WriteByte(byte value) { writer.Write(value); }
		public byte ReadByte() { return reader.ReadByte(); }

		public long GetPos() { return stream.Position; }
		public long GetAllocatedSize() { return stream.Length; }

		public string getDataAsStrAndClose()
		{
			writer.Flush();
			string data = Convert.ToBase64String(stream.ToArray());
			stream.Close();
			return data;
		}
	}
}
